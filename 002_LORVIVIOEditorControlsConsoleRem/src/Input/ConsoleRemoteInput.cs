/*
 * Sends host mouse, keyboard and game pad input to a console over the base class's UDP client, and
 * reads pad output such as vibration, lightbar and trigger effects coming back. SendMouseEvent and
 * SendKeyboardEvent only queue state under _sync. Update sends the queued state as
 * header-plus-payload datagrams and then polls for incoming data. Incoming output arrives as a
 * header datagram followed by a pad datagram. That progress is tracked across Update calls in the
 * _receiving fields, and each finished pad is stored per port in _outputPads. UpdateHostGamePads
 * then applies the stored layouts to matching host pads and empties every slot, so each received
 * layout is applied at most once.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Custom Console Remote Input.
    /// Includes mouse, keyboard support as well as gamepad output support.
    /// </summary>
    public class ConsoleRemoteInput : BaseConsoleRemoteInput
    {
        /// <summary>
        /// Longest time, in milliseconds, a single ReceiveData call blocks on a pending receive.
        /// Each Update therefore waits at least this long once, on the read that finds nothing.
        /// </summary>
        private const int MAX_RECEIVE_WAIT_TIME_MS = 3;

        /// <summary>
        /// Guards the pending mouse layout, the key queue, the down-key set and the output pad
        /// slots, which the public methods read and write.
        /// </summary>
        private object _sync;
        /// <summary>
        /// Mouse state waiting for the next Update; null when nothing is queued.
        /// </summary>
        private MouseLayout _mouseLayout;
        /// <summary>
        /// Last layout handed to SendMouseDataToConsole, used by SendMouseEvent to drop repeats.
        /// </summary>
        private MouseLayout _previousMouseLayout;
        private List<KeyboardLayout> _keyboardLayouts;
        /// <summary>
        /// Keys currently held, so a repeated KeyDown for a held key is queued only once.
        /// </summary>
        private HashSet<int> _downKeys;
        /// <summary>
        /// Four slots, one per port 0 to 3, each holding the latest console output for that port
        /// until UpdateHostGamePads applies it and clears the slot.
        /// </summary>
        private List<Structures.RemoteOutput.PadLayoutBase> _outputPads;

        /// <summary>
        /// Kept across calls. A read that does not finish within the wait stays pending and is
        /// checked again on the next Update, instead of a second ReceiveAsync being started.
        /// </summary>
        private Task<UdpReceiveResult> _udpReceiveTask;
        /// <summary>
        /// Header values of the message in progress. A type of 0 means the next datagram is read as
        /// a header; any other value means the payload for that header is still awaited.
        /// </summary>
        private int _receivingType;
        private int _receivingTypeSize;
        private int _receivingVersion;

        public ConsoleRemoteInput(ILog log)
            : base(log)
        {
            _sync = new object();
            _outputPads = new List<Structures.RemoteOutput.PadLayoutBase>();
            // Pre-filled with nulls so ports 0 to 3 can be assigned by index.
            for (int i = 0; i < 4; ++i)
            {
                _outputPads.Add(null);
            }

            _keyboardLayouts = new List<KeyboardLayout>();
            _downKeys = new HashSet<int>();
        }

        #region Public Functions
        /// <summary>
        /// Fails when the base connect fails or leaves no UDP client, because all receiving goes
        /// through that client.
        /// </summary>
        public override bool Connect(System.Net.IPAddress localIpAddress, string consoleIpAddress, int port)
        {
            if (!base.Connect(localIpAddress, consoleIpAddress, port))
            {
                return false;
            }

            if (_udpClient == null)
            {
                return false;
            }

            return true;
        }

        public void SendMouseEvent(int buttons, int x, int y, int wheelDelta, int width, int height)
        {
            lock (_sync)
            {
                // Drops a repeat of the last sent position, wheel and buttons while no other state
                // is pending. Screen size is not compared, so a resize alone is not resent.
                if (_mouseLayout == null && _previousMouseLayout != null &&
                    _previousMouseLayout.X == x &&
                    _previousMouseLayout.Y == y &&
                    _previousMouseLayout.WheelDelta == wheelDelta &&
                    _previousMouseLayout.Buttons == buttons)
                {
                    return;
                }

                // Calls made before the next Update reuse one pending layout, so only the latest
                // values are sent. For example, three moves between updates produce one mouse
                // packet.
                if (_mouseLayout == null)
                {
                    _mouseLayout = MouseLayout.GetMouse();
                }

                // The casts do not clamp, so x = -1 becomes 4294967295.
                _mouseLayout.X = (uint)x;
                _mouseLayout.Y = (uint)y;
                _mouseLayout.WheelDelta = wheelDelta;
                _mouseLayout.Buttons = (ushort)buttons;
                _mouseLayout.ScreenWidth = (uint)width;
                _mouseLayout.ScreenHeight = (uint)height;
            }
        }

        /// <summary>
        /// Accepted events are queued in arrival order, and all of them are sent on the next
        /// Update.
        /// </summary>
        public void SendKeyboardEvent(uint eventType, int key, int character)
        {
            lock (_sync)
            {
                // A KeyDown for a key already held is dropped. Any other event type, KeyUp
                // included, releases the key and is queued even if the key was not held.
                if (eventType == (uint)KeyboardEvent.KeyDown)
                {
                    if (_downKeys.Contains(key))
                    {
                        return;
                    }
                    _downKeys.Add(key);
                }
                else
                {
                    _downKeys.Remove(key);
                }

                KeyboardLayout keyEvent = KeyboardLayout.GetKeyboard();
                keyEvent.EventType = eventType;
                keyEvent.Key = key;
                keyEvent.Character = character;
                _keyboardLayouts.Add(keyEvent);
            }
        }

        /// <summary>
        /// lastUsedGamePads is indexed by each connected pad's port in OutputToLastUsed mode, so it
        /// needs an entry for every port such a pad reports.
        /// </summary>
        public void UpdateHostGamePads(IList<IGamePad> pads, System.Guid[] lastUsedGamePads, GamePadOutputModes outputMode)
        {
            lock (_sync)
            {
                if (outputMode != GamePadOutputModes.None)
                {
                    foreach (IGamePad gamePad in pads)
                    {
                        // Each pad is read and written while holding both its own lock and _sync.
                        lock (gamePad)
                        {
                            if (!gamePad.IsConnected)
                            {
                                continue;
                            }
                            else if (outputMode == GamePadOutputModes.OutputToLastUsed)
                            {
                                // In this mode only the pad last used on its port receives output,
                                // and IsEnabled is not consulted.
                                if (lastUsedGamePads[gamePad.GamePadPortIndex] != gamePad.VirtualID)
                                {
                                    continue;
                                }
                            }
                            else if (outputMode != GamePadOutputModes.EnabledOnly || !gamePad.IsEnabled)
                            {
                                // Reached for EnabledOnly with a disabled pad, and for any mode
                                // value other than the three named ones.
                                continue;
                            }

                            uint padIndex = gamePad.GamePadPortIndex;
                            // Ports above 3 have no output slot.
                            if (padIndex < 0 || padIndex > 3)
                            {
                                continue;
                            }

                            Structures.RemoteOutput.PadLayoutBase outputPad = _outputPads[((int)padIndex)];
                            // Null means nothing was received for this port since the previous
                            // call.
                            if (outputPad == null)
                            {
                                continue;
                            }

                            // We will need this later on to check to see if we need to update the lightbar or trigger effects
                            TriggerEffectV1? triggerEffects = null;
                            SceLightbarLayout? lightbar = null;

                            // Single-pass block used as a type switch. PadLayout supplies
                            // vibration and lightbar, and PadLayoutV1 adds trigger effects. Any
                            // other layout type sets nothing, so no vibration is sent.
                            do
                            {
                                if (outputPad is Structures.RemoteOutput.PadLayout layoutV0)
                                {
                                    gamePad.SetVibration(layoutV0.Vibration.LeftMotorSpeed, layoutV0.Vibration.RightMotorSpeed);
                                    lightbar = layoutV0.Lightbar;
                                    break;
                                }

                                if (outputPad is Structures.RemoteOutput.PadLayoutV1 layoutV1)
                                {
                                    gamePad.SetVibration(layoutV1.Vibration.LeftMotorSpeed, layoutV1.Vibration.RightMotorSpeed);
                                    lightbar = layoutV1.Lightbar;
                                    triggerEffects = layoutV1.TriggerEffects;
                                    break;
                                }
                            }
                            while (false);

                            // Process out gamePad separately.
                            if (gamePad is SceGamePad sceGamePad)
                            {
                                // Only SceGamePad pads get lightbar and trigger output; other pads
                                // get vibration alone. Update takes priority over Reset when both
                                // are set, and with neither set the colour is left unchanged.
                                if (lightbar.HasValue)
                                {
                                    if (lightbar.Value.Update)
                                    {
                                        sceGamePad.SetLightBarColor(
                                            lightbar.Value.Red,
                                            lightbar.Value.Green,
                                            lightbar.Value.Blue);
                                    }
                                    else if (lightbar.Value.Reset)
                                    {
                                        sceGamePad.ResetLightBarColor();
                                    }
                                }

                                if (triggerEffects.HasValue)
                                {
                                    // Trigger effects are applied every time a V1 layout is
                                    // present, since they carry no change flag.
                                    sceGamePad.SetTriggerEffects(triggerEffects.Value);
                                }
                            }
                        }
                    }
                }

                // Runs in None mode too, so output received while forwarding is off is dropped
                // rather than applied later.
                for (int padIndex = 0; padIndex < _outputPads.Count; ++padIndex)
                {
                    _outputPads[padIndex] = null;
                }
            }
        }

        /// <summary>
        /// base.Update runs first, then the queued mouse and key events are sent under _sync.
        /// ReceiveUpdates runs outside the lock because it can block on the socket; UpdatePad takes
        /// the lock itself.
        /// </summary>
        public override void Update()
        {
            base.Update();

            lock (_sync)
            {
                if (_mouseLayout != null)
                {
                    SendMouseDataToConsole();
                    // Recorded as sent whether or not the sends succeeded, so an identical next
                    // event is still dropped.
                    _previousMouseLayout = _mouseLayout;
                    _mouseLayout = null;
                }

                foreach (KeyboardLayout keyboardLayout in _keyboardLayouts)
                {
                    SendKeyboardDataToConsole(keyboardLayout);
                }
                // Cleared after sending regardless of the outcome of each send.
                _keyboardLayouts.Clear();
            }

            ReceiveUpdates();
        }

        public override void Disconnect()
        {
            base.Disconnect();
            // Drops any pending receive so the next ReceiveData starts a fresh ReceiveAsync.
            _udpReceiveTask = null;
        }
        #endregion

        #region Protected Functions
        protected override Structures.RemoteInput.PadLayoutBase CreatePadLayout(IGamePadLayout gamePadLayout)
        {
            // Wraps the host layout in the console-bound RemoteInput.PadLayout structure.
            return Structures.RemoteInput.PadLayout.GetPad(gamePadLayout);
        }

        /// <summary>
        /// Frames pad data the same way as mouse and keyboard data: a header giving InputType.Pad
        /// and the payload length, then the payload. The payload is not sent if the header send
        /// fails.
        /// </summary>
        protected override bool OnSendPadDataToConsole(Structures.RemoteInput.PadLayoutBase remotePadLayout)
        {
            byte[] remotePadData = RemoteViewerUtils.ObjectToByteArray(remotePadLayout);

            Structures.RemoteInput.HeaderLayout headerLayout = Structures.RemoteInput.HeaderLayout.GetHeader(InputType.Pad, remotePadData.Length);
            if (!SendData(headerLayout))
            {
                return false;
            }

            return SendData(remotePadData);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Reads datagrams until one is not ready within MAX_RECEIVE_WAIT_TIME_MS. ReceiveData
        /// clears _udpReceiveTask after each completed or failed read, which keeps the loop going,
        /// and leaves it set when the wait times out, which ends the loop. For example, with a
        /// header and a pad datagram queued, one pass reads both, stores the pad and resets state;
        /// the next pass waits 3 ms and exits.
        /// </summary>
        private void ReceiveUpdates()
        {
            do
            {
                if (_receivingType == 0)
                {
                    // A header datagram may be at most the full HeaderLayout size. An empty or
                    // larger one resets state and is dropped.
                    Structures.RemoteOutput.HeaderLayout headerLayout = ReceiveData<Structures.RemoteOutput.HeaderLayout>(Marshal.SizeOf(typeof(Structures.RemoteOutput.HeaderLayoutBase)), Marshal.SizeOf(typeof(Structures.RemoteOutput.HeaderLayout)));
                    if (headerLayout != null)
                    {
                        _receivingType = headerLayout.Type;
                        _receivingTypeSize = headerLayout.TypeDataSize;
                        _receivingVersion = headerLayout.Version;
                    }
                }

                if (_receivingType == (int)InputType.Pad)
                {
                    Structures.RemoteOutput.PadLayoutBase pad = null;
                    // Versions up to PadLayout.VERSION are read as PadLayout, and versions from
                    // PadLayoutV1.VERSION up are read as PadLayoutV1. A payload larger than the
                    // chosen structure is rejected.
                    if (_receivingVersion <= Structures.RemoteOutput.PadLayout.VERSION)
                    {
                        pad = ReceiveData<Structures.RemoteOutput.PadLayout>(_receivingTypeSize, Marshal.SizeOf(typeof(Structures.RemoteOutput.PadLayout)));
                    }
                    else if (_receivingVersion >= Structures.RemoteOutput.PadLayoutV1.VERSION)
                    {
                        pad = ReceiveData<Structures.RemoteOutput.PadLayoutV1>(_receivingTypeSize, Marshal.SizeOf(typeof(Structures.RemoteOutput.PadLayoutV1)));
                    }

                    // On null, header state is kept if the read is still pending, so the payload
                    // is awaited again next pass or next Update. It has already been reset if the
                    // datagram was rejected.
                    if (pad != null)
                    {
                        UpdatePad(pad);
                        ResetReceivingData();
                    }
                }
                else if (_receivingType != 0)
                {
                    // A type this side does not read is dropped, and the next datagram is read as
                    // a header.
                    ResetReceivingData();
                }
            } while (_udpReceiveTask == null);
        }

        /// <summary>
        /// Serializes the pending layout and sends it as header then payload; a failed header send
        /// skips the payload.
        /// </summary>
        private void SendMouseDataToConsole()
        {
            byte[] remoteMouseData = RemoteViewerUtils.ObjectToByteArray(_mouseLayout);
            Structures.RemoteInput.HeaderLayout headerLayout = Structures.RemoteInput.HeaderLayout.GetHeader(InputType.Mouse, remoteMouseData.Length);

            if (!SendData(headerLayout))
            {
                return;
            }

            SendData(remoteMouseData);
        }

        /// <summary>
        /// Uses the same header-then-payload framing for one key event.
        /// </summary>
        private void SendKeyboardDataToConsole(KeyboardLayout keyboardLayout)
        {
            byte[] remoteKeyboardData = RemoteViewerUtils.ObjectToByteArray(keyboardLayout);
            Structures.RemoteInput.HeaderLayout headerLayout = Structures.RemoteInput.HeaderLayout.GetHeader(InputType.Keyboard, remoteKeyboardData.Length);
            if (!SendData(headerLayout))
            {
                return;
            }

            SendData(remoteKeyboardData);
        }

        /// <summary>
        /// Returns one datagram from the connected endpoint converted to T. It returns null when
        /// nothing arrived in time, the sender is another endpoint, the size is out of range, or
        /// the read failed. Empty, oversized and failed reads also reset header state, so the next
        /// datagram is taken as a header. A datagram from another endpoint is skipped without
        /// touching that state.
        /// </summary>
        private T ReceiveData<T>(int size, int maxSize) where T : class
        {
            try
            {
                if (_udpReceiveTask == null)
                {
                    _udpReceiveTask = _udpClient.ReceiveAsync();
                }

                // A faulted or cancelled receive is discarded; clearing the task lets the next
                // call start a new one.
                if (_udpReceiveTask.IsFaulted || _udpReceiveTask.IsCanceled)
                {
                    _udpReceiveTask = null;
                    return null;
                }

                // Returns after at most 3 ms, leaving the task pending for a later call if no
                // datagram came.
                _udpReceiveTask.Wait(MAX_RECEIVE_WAIT_TIME_MS);

                if (!_udpReceiveTask.IsCompleted)
                {
                    return null;
                }

                System.Net.IPEndPoint remoteEndPoint = _udpReceiveTask.Result.RemoteEndPoint;
                byte[] buffer = _udpReceiveTask.Result.Buffer;
                // Cleared before the checks below so each completed datagram is consumed once,
                // whatever the checks decide.
                _udpReceiveTask = null;

                if (!_connectedEndPoint.Equals(remoteEndPoint))
                {
                    return null;
                }

                if (buffer == null || buffer.Length == 0 || buffer.Length > maxSize)
                {
                    ResetReceivingData();
                    return null;
                }

                _log.MessageCtx("RemoteInput", string.Format("Received {0} from: {1}", buffer.Length, remoteEndPoint?.ToString()));
                return RemoteViewerUtils.ObjectFromByteArray<T>(buffer);
            }
            catch (Exception ex)
            {
                // SocketExceptions reset state silently. Any other exception, such as a conversion
                // failure, is logged first.
                if (!(ex is SocketException))
                {
                    _log.ToolExceptionCtx("RemoteInput", ex, "Error converting data from UDP client.");
                }

                ResetReceivingData();
            }

            return null;
        }

        private void UpdatePad(Structures.RemoteOutput.PadLayoutBase pad)
        {
            #region Member Data
            // Only ports 0 to 3 are stored, and a newer layout replaces one that
            // UpdateHostGamePads has not yet applied.
            uint padIndex = pad.GetPadIndex();
            #endregion

            // Check if invalid pad number.
            if (padIndex < 0 || padIndex > 3)
            {
                return;
            }

            lock(_sync)
            {
                _outputPads[((int)padIndex)] = pad;
            }
        }

        /// <summary>
        /// The version is left as is; the next header overwrites it.
        /// </summary>
        private void ResetReceivingData()
        {
            _receivingType = 0;
            _receivingTypeSize = 0;
        }
        #endregion
    }
}
