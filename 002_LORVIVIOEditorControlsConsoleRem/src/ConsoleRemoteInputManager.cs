/*
 * Polls host gamepads on a background task and forwards their state to a console, either through a
 * subclass (Custom mode) or through a BaseConsoleRemoteInput connection (the two LORVIVIO modes).
 * The static constructor initialises the pad interop layers and builds one gamepad list shared by
 * all instances. Start needs AllowHostInput and a Target; it connects, launches the update loop
 * and starts a five-second timer that connects pads and updates AvailableGamePads on the UI
 * thread. Setters for mode, local address, port and AllowHostInput stop the connection and start
 * it again so the new value takes effect. Stop cancels and joins the loop before disconnecting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using System.Windows.Threading;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput;
using LORVIVIO.Interop.Microsoft;
using LORVIVIO.Interop.SCE;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    public abstract class ConsoleRemoteInputManager : NotifyPropertyChangedBase, IDisposable
    {
        #region Constants

        /// <summary>
        /// Used for both the local bind port and the console port, because
        /// BaseConsoleRemoteInput.Connect uses the same number on both ends.
        /// </summary>
        public const int DefaultConsoleRemoteInputPort = 27123;
        /// <summary>
        /// Updates per second; the loop's period is 1000 / UpdateFrequency milliseconds in integer
        /// division.
        /// </summary>
        public const int DefaultUpdateFrequency = 60;
        public const bool DefaultAllowGamePadsWithoutFocus = true;
        public const bool DefaultAutoDetectGamePadInput = true;
        public const GamePadOutputModes DefaultGamePadOutputMode = GamePadOutputModes.OutputToLastUsed;

        #endregion // Constants

        #region Static Fields

        /// <summary>
        /// Static, so every manager instance polls, resets and disconnects the same IGamePad
        /// objects. Pads from the SCE list come first, so they win a shared port index in the
        /// update loop.
        /// </summary>
        private static List<IGamePad> _gamePads;

        static ConsoleRemoteInputManager()
        {
            Pad.Initialise();
            Pad.SetDeveloperMode(true);
            Interop.Microsoft.XInput.Pad.Initialise();

            _gamePads = new List<IGamePad>();
            _gamePads.AddRange(SceGamePad.GetGamePads());
            _gamePads.AddRange(XboxGamePad.GetGamePads());
        }

        #endregion // Static Fields

        #region Fields

        protected ILog _log;
        private IConsoleTarget _target;
        /// <summary>
        /// VirtualID of the pad that last supplied input on each console port, indexed by
        /// GamePadPortIndex; UpdatePadsFromConsole passes it on for OutputToLastUsed routing.
        /// </summary>
        private Guid[] _lastUsedGamePads;
        private Dictionary<RemoteInputMode, string> _remoteInputModes;
        private Dictionary<GamePadOutputModes, string> _gamePadOutputModes;
        private IRemoteConsoleNetworkAdapter _networkAdapter;
        private BaseConsoleRemoteInput _consoleRemoteInput;
        private RemoteInputMode _remoteInputMode;
        private GamePadOutputModes _gamePadOutputMode;
        private int _consolePort;
        private bool _allowHostInput;
        private bool _allowGamePadsWithoutFocus;
        private ObservableCollection<IGamePad> _availableGamePads;
        /// <summary>
        /// Fires on a thread-pool thread, not the UI thread; that is why UpdateAvailableGamePads
        /// marshals its collection changes through the dispatcher.
        /// </summary>
        private readonly System.Timers.Timer _availableGamePadsTimer;
        private Task _updateTask;
        /// <summary>
        /// Besides cancelling the loop, a non-null value is Start's marker that the loop is
        /// running; Stop sets it back to null.
        /// </summary>
        private CancellationTokenSource _updateThreadCancellationToken;
        private bool _autoDetectGamePadInput;
        private bool _hasFocus;
        private int _updateFrequency;

        #endregion // Fields

        #region Properties

        public IConsoleTarget Target
        {
            get { return _target; }
            set
            {
                // Changing the target stops any running session but does not start a new one;
                // Start must be called again, for example by toggling AllowHostInput.
                if (_target == value)
                {
                    return;
                }

                if (_target != null)
                {
                    Stop();
                }

                _target = value;
                // A null target or null address leaves ConsoleIPAddress null, and Connect then
                // refuses to start.
                ConsoleIPAddress = _target?.IpAddress?.ToString();

                NotifyPropertyChanged(nameof(Target));
            }
        }

        public List<IGamePad> GamePads => _gamePads;

        public RemoteInputMode RemoteInputMode
        {
            get { return _remoteInputMode; }
            set { SetRemoteInputMode(value); }
        }

        public GamePadOutputModes GamePadOutputMode
        {
            get { return _gamePadOutputMode; }
            set
            {
                SetProperty(ref _gamePadOutputMode, value, nameof(GamePadOutputMode));
            }
        }

        public Dictionary<RemoteInputMode, string> RemoteInputModes => _remoteInputModes;

        public Dictionary<GamePadOutputModes, string> OutputModes => _gamePadOutputModes;

        public ObservableCollection<IGamePad> AvailableGamePads => _availableGamePads;

        public IReadOnlyList<IpAddressViewModel> LocalIpAddresses => GetIpViewModels();

        /// <summary>
        /// Sizes the per-port arrays and bitmasks; GamePadPortIndex values must be below 4 or the
        /// update loop indexes out of range.
        /// </summary>
        public uint MaxConsoleGamePadIndex => 4;

        public string ConsoleIPAddress { get; private set; }

        public IPAddress LocalIpAddress
        {
            get { return _networkAdapter.CurrentIpAddress; }
            set { SetLocalIpAddress(value); }
        }

        public int ConsolePort
        {
            get { return _consolePort; }
            set { SetRemoteConsolePort(value); }
        }

        public int UpdateFrequency
        {
            get { return _updateFrequency; }
            set
            {
                SetProperty(ref _updateFrequency, value, nameof(UpdateFrequency));
            }
        }

        public bool AllowHostInput
        {
            get { return _allowHostInput; }
            set { SetAllowHostInput(value); }
        }

        public bool AllowGamePadsWithoutFocus
        {
            get { return _allowGamePadsWithoutFocus; }
            set
            {
                SetProperty(ref _allowGamePadsWithoutFocus, value, nameof(AllowGamePadsWithoutFocus));
            }
        }

        public bool HasFocus
        {
            get { return _hasFocus; }
            set
            {
                SetProperty(ref _hasFocus, value, nameof(HasFocus));
            }
        }

        public bool AutoDetectGamePadInput
        {
            get { return _autoDetectGamePadInput; }
            set
            {
                SetProperty(ref _autoDetectGamePadInput, value, nameof(AutoDetectGamePadInput));
            }
        }

        /// <summary>
        /// Only the UDP modes use a local address; SetRemoteInputMode raises a change notice for
        /// this property along with the mode.
        /// </summary>
        public bool ShowIpSelection => RemoteInputMode == RemoteInputMode.LORVIVIO_RemoteInput ||
            RemoteInputMode == RemoteInputMode.LORVIVIO_RemoteXInput;

        #endregion // Properties

        #region Constructors

        protected ConsoleRemoteInputManager(RemoteInputMode remoteType, ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            _log = log;
            _networkAdapter = new RemoteConsoleNetworkAdapter();

            _remoteInputMode = remoteType;
            _remoteInputModes = new Dictionary<RemoteInputMode, string>()
            {
                { RemoteInputMode.LORVIVIO_RemoteXInput, "LORVIVIO RemoteXInput" },
                { RemoteInputMode.LORVIVIO_RemoteInput, "LORVIVIO Remote Input" }
            };

            _gamePadOutputModes = new Dictionary<GamePadOutputModes, string>()
            {
                { GamePadOutputModes.None, "None" },
                { GamePadOutputModes.EnabledOnly, "Enabled GamePads" },
                { GamePadOutputModes.OutputToLastUsed, "Last Used GamePads" }
            };
            _gamePadOutputMode = DefaultGamePadOutputMode;

            // Zero-filled Guids until a pad supplies input on that port.
            _lastUsedGamePads = new Guid[MaxConsoleGamePadIndex];

            _consolePort = DefaultConsoleRemoteInputPort;
            _allowGamePadsWithoutFocus = DefaultAllowGamePadsWithoutFocus;
            _autoDetectGamePadInput = DefaultAutoDetectGamePadInput;

            _availableGamePads = new ObservableCollection<IGamePad>();
            // Runs synchronously here; collection changes are only queued to the UI thread, so the
            // collection can be empty right after construction.
            UpdateAvailableGamePads();

            _availableGamePadsTimer = new System.Timers.Timer(5000);
            _availableGamePadsTimer.Elapsed += UpdateAvailableGamePadsTimerElapsed;

            // Set through the property, so it also raises a change notification.
            UpdateFrequency = DefaultUpdateFrequency;
        }

        #endregion // Constructors

        #region Functions

        /// <summary>
        /// Does nothing unless host input is allowed, a target is set and no loop is already
        /// running. A mode outside the switch returns without starting anything.
        /// </summary>
        public virtual void Start()
        {
            if (!AllowHostInput)
            {
                return;
            }

            if (_target == null)
            {
                return;
            }

            if (_updateThreadCancellationToken != null)
            {
                // Already started.
                return;
            }

            switch (_remoteInputMode)
            {
                case RemoteInputMode.Custom:
                    OnStart();
                    break;
                case RemoteInputMode.LORVIVIO_RemoteXInput:
                    _consoleRemoteInput = new ConsoleRemoteXInput(_log);
                    // On failure the half-built connection is disconnected and dropped, and the
                    // method returns before the loop or timer start, so Start can be retried
                    // later.
                    if (!_consoleRemoteInput.Connect(_networkAdapter.CurrentIpAddress, ConsoleIPAddress, ConsolePort))
                    {
                        _log.ToolErrorCtx("RemoteInput", "Failed to start remote input connection.");
                        _consoleRemoteInput.Disconnect();
                        _consoleRemoteInput = null;
                        return;
                    }
                    break;
                case RemoteInputMode.LORVIVIO_RemoteInput:
                    _consoleRemoteInput = new ConsoleRemoteInput(_log);
                    if (!_consoleRemoteInput.Connect(_networkAdapter.CurrentIpAddress, ConsoleIPAddress, ConsolePort))
                    {
                        _log.ToolErrorCtx("RemoteInput", "Failed to start remote input connection.");
                        _consoleRemoteInput.Disconnect();
                        _consoleRemoteInput = null;
                        return;
                    }
                    break;
                default:
                    return;
            }

            // The token must exist before Task.Run, because Update reads this field on its first
            // iteration.
            _updateThreadCancellationToken = new CancellationTokenSource();
            _updateTask = Task.Run(() => Update());
            _availableGamePadsTimer.Start();
        }

        /// <summary>
        /// Cancels the loop and waits for it before disconnecting, so no send can hit a disposed
        /// client. A loop that ended on an exception is logged and stopped like any other.
        /// </summary>
        public virtual void Stop()
        {
            // The field stays set until Wait returns, so the loop can keep reading it while it
            // finishes its last iteration.
            _updateThreadCancellationToken?.Cancel();
            try
            {
                _updateTask?.Wait();
            }
            catch (AggregateException ex)
            {
                _log.ToolExceptionCtx("RemoteInput", ex, "The remote input update loop failed.");
            }
            _updateTask = null;
            _updateThreadCancellationToken = null;

            _availableGamePadsTimer.Stop();
            // Clears every shared pad's state, not only the pads this instance used.
            foreach (IGamePad pad in this.GamePads)
            {
                pad.Reset();
            }

            // Stop uses the current mode, which is why SetRemoteInputMode calls Stop before it
            // changes _remoteInputMode.
            if (_remoteInputMode == RemoteInputMode.Custom)
            {
                OnStop();
            }
            else
            {
                _consoleRemoteInput?.Disconnect();
                _consoleRemoteInput = null;
            }
        }

        protected abstract void OnStart();

        protected abstract void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts);

        protected abstract void OnStop();

        /// <summary>
        /// Works only in LORVIVIO_RemoteInput mode while the connection is a ConsoleRemoteInput;
        /// otherwise the event is dropped silently.
        /// </summary>
        public void SendMouseEvent(int buttons, int x, int y, int wheelDelta, int width, int height)
        {
            if (!AllowHostInput)
            {
                return;
            }

            if (_remoteInputMode == RemoteInputMode.LORVIVIO_RemoteInput)
            {
                (_consoleRemoteInput as ConsoleRemoteInput)?.SendMouseEvent(buttons, x, y, wheelDelta, width, height);
            }
        }

        public void SendKeyboardEvent(bool isKeyDown, Key key)
        {
            if (!AllowHostInput)
            {
                return;
            }

            if (_remoteInputMode == RemoteInputMode.LORVIVIO_RemoteInput)
            {
                // Converts the WPF Key to a Win32 virtual key, and that to a character through
                // KeyboardLayout, so the console gets both the key code and its character.
                uint flags = (uint)(isKeyDown ? KeyboardEvent.KeyDown : KeyboardEvent.KeyUp);
                int virtualKey = KeyInterop.VirtualKeyFromKey(key);
                int character = KeyboardLayout.GetCharFromVirtualKey(virtualKey);
                (_consoleRemoteInput as ConsoleRemoteInput)?.SendKeyboardEvent(flags, virtualKey, character);
            }
        }

        /// <summary>
        /// Disconnects the static pads, so pads shared with other manager instances are
        /// disconnected too.
        /// </summary>
        public virtual void Dispose()
        {
            Stop();

            foreach (IGamePad pad in this.GamePads)
            {
                pad.Disconnect();
            }

            _availableGamePadsTimer?.Stop();
        }

        protected abstract IGamePadLayout GetGamePadLayout();

        /// <summary>
        /// Each pass rebuilds one layout per console port. A port gets input from the first pad
        /// found on that port that is enabled (or when AutoDetectGamePadInput is on) and that
        /// reports data, as long as focus rules allow it. Other ports get an empty layout flagged
        /// so the console can see the input stop. Custom mode leaves ports that no pad checked as
        /// null.
        /// </summary>
        private void Update()
        {
            IGamePadLayout[] gamePadLayouts = new IGamePadLayout[MaxConsoleGamePadIndex];
            while (!_updateThreadCancellationToken.IsCancellationRequested)
            {
                // Start time of this pass, used at the end to subtract the work time from the
                // sleep.
                long currentMilliSec = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond);

                // Figure out the available updates and clear the current layout.
                uint gamePadLayoutAvailable = 0;
                uint gamePadLayoutHadInput = 0;
                uint gamePadLayoutDidCheckInput = 0;
                for (int i = 0; i < gamePadLayouts.Length; ++i)
                {
                    // Records which ports sent real input last pass, keyed by the layout's
                    // PadIndex. Example: a pad on port 1 gave input, so bit 0b10 is set.
                    if (gamePadLayouts[i]?.IsEmptyLayout == false)
                    {
                        gamePadLayoutHadInput |= (1U << (int)gamePadLayouts[i].PadIndex);
                    }

                    gamePadLayouts[i] = null;
                }

                //Update the pad pad states from the GamePads.
                foreach (IGamePad gamePad in this.GamePads)
                {
                    lock (gamePad)
                    {
                        // An earlier pad in GamePads already filled this port, so this pad is
                        // ignored for this pass.
                        if (gamePadLayouts[gamePad.GamePadPortIndex] != null)
                        {
                            // Already updated.
                            continue;
                        }

                        // A fresh layout from the subclass for each pad, so layouts kept from this
                        // pass are never shared between ports.
                        IGamePadLayout padLayout = GetGamePadLayout();

                        if (!gamePad.IsEnabled && !AutoDetectGamePadInput)
                        {
                            continue;
                        }

                        // Set before Update and the focus check, so in Custom mode a port whose
                        // pad was polled gets a filler layout even when that pad supplied nothing.
                        gamePadLayoutDidCheckInput |= (1U << (int)gamePad.GamePadPortIndex);

                        if (!gamePad.Update(padLayout))
                        {
                            continue;
                        }

                        // Checked after Update, so the pad's own state still advances while input
                        // is held back for lack of focus.
                        if (!AllowGamePadsWithoutFocus && !HasFocus)
                        {
                            continue;
                        }

                        gamePadLayouts[gamePad.GamePadPortIndex] = padLayout;
                        _lastUsedGamePads[gamePad.GamePadPortIndex] = gamePad.VirtualID;
                        gamePadLayoutAvailable++;
                    }
                }

                // Fill in the pads that are unavailable.
                for (int i = 0; i < gamePadLayouts.Length; ++i)
                {
                    if (gamePadLayouts[i] != null)
                    {
                        continue;
                    }

                    if ((gamePadLayoutDidCheckInput & (1U << i)) == 0 && RemoteInputMode == RemoteInputMode.Custom)
                    {
                        continue;
                    }

                    // This pad has no input this update, so mark it as changed if it had
                    // input last update so that we know it disappeared.
                    IGamePadLayout padLayout = GetGamePadLayout();
                    // Continuing the port-1 example: bit 0b10 was set, so this filler is marked as
                    // changed. On the next pass the filler itself was empty, the bit stays clear,
                    // and the flag is false.
                    padLayout.HasInputChangedThisUpdate = (gamePadLayoutHadInput & (1U << i)) != 0;
                    padLayout.IsEmptyLayout = true;
                    padLayout.PadIndex = (uint)i;
                    gamePadLayouts[i] = padLayout;
                    gamePadLayoutAvailable++;
                }

                if (_remoteInputMode == RemoteInputMode.Custom)
                {
                    // gamePadLayoutAvailable counts the non-null entries passed here, both pad
                    // layouts and fillers.
                    OnUpdateConsole(gamePadLayouts, gamePadLayoutAvailable);
                }
                else
                {
                    // Outside Custom mode every port holds a layout by now, so all four are sent.
                    UpdateConsoleViaRemoteInput(gamePadLayouts);
                    UpdatePadsFromConsole();
                }

                long elapsedMilliSec = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - currentMilliSec;
                // At 60 Hz: 1000 / 60 = 16 ms. A pass that took 5 ms sleeps 11 ms, and one that
                // took 20 ms does not sleep at all. An UpdateFrequency of 0 throws
                // DivideByZeroException, which ends the task, and Stop then logs it from Wait.
                long sleepMilliSec = Math.Max(1000 / UpdateFrequency - elapsedMilliSec, 0);

                if (sleepMilliSec > 0)
                {
                    Task.Delay(TimeSpan.FromMilliseconds(sleepMilliSec)).Wait();
                }
            }
        }

        /// <summary>
        /// Tries to connect every pad that is not connected and disconnects it again if that fails.
        /// It queues an add or remove on the UI thread only when the pad's connection state differs
        /// from its presence in AvailableGamePads.
        /// </summary>
        private void UpdateAvailableGamePads()
        {
            foreach (IGamePad gamePad in this.GamePads)
            {
                bool isConnected = false;
                bool changed = false;
                lock (gamePad)
                {
                    bool wasAvailable;
                    // Locks are taken pad first, then the collection, matching the update loop's
                    // per-pad lock, so the timer and the loop never poll one pad at the same time.
                    lock (_availableGamePads)
                    {
                        wasAvailable = _availableGamePads.Contains(gamePad);
                    }
                    isConnected = gamePad.IsConnected;

                    if (!isConnected)
                    {
                        isConnected = gamePad.Connect() && gamePad.IsConnected;
                        if (!isConnected)
                        {
                            gamePad.Disconnect();
                        }
                    }

                    changed = wasAvailable != isConnected;
                }

                if (changed)
                {
                    // isConnected and gamePad are declared inside the loop, so each queued action
                    // captures its own pad's values.
                    DispatcherHelper.BeginInvokeOnUI(() =>
                    {
                        lock (_availableGamePads)
                        {
                            if (isConnected)
                            {
                                // Checked again because the collection may have changed between
                                // queuing this action and running it on the UI thread.
                                if (!_availableGamePads.Contains(gamePad))
                                {
                                    _availableGamePads.Add(gamePad);
                                }
                            }
                            else
                            {
                                _availableGamePads.Remove(gamePad);
                            }
                        }
                    }, DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Lets the connection do its per-pass work before the four pad layouts are sent in port
        /// order.
        /// </summary>
        private void UpdateConsoleViaRemoteInput(IGamePadLayout[] gamePadLayouts)
        {
            _consoleRemoteInput.Update();

            for (int i = 0; i < gamePadLayouts.Length; i++)
            {
                _consoleRemoteInput.UpdateConsoleGamepad(gamePadLayouts[i]);
            }
        }

        private void UpdatePadsFromConsole()
        {
            // Only a ConsoleRemoteInput connection drives host pads from console data; the other
            // connection type leaves them as they are.
            ConsoleRemoteInput input = _consoleRemoteInput as ConsoleRemoteInput;
            if (input == null)
            {
                return;
            }

            input.UpdateHostGamePads(this.GamePads, _lastUsedGamePads, _gamePadOutputMode);
        }

        private void UpdateAvailableGamePadsTimerElapsed(object sender, ElapsedEventArgs e)
        {
            UpdateAvailableGamePads();
        }

        private void SetAllowHostInput(bool allow)
        {
            if (allow == _allowHostInput)
            {
                return;
            }

            // Stored before Start, because Start returns at once when AllowHostInput is false.
            _allowHostInput = allow;
            if (allow)
            {
                Start();
            }
            else
            {
                Stop();
            }

            NotifyPropertyChanged(nameof(AllowHostInput));
        }

        private void SetRemoteInputMode(RemoteInputMode mode)
        {
            if (_remoteInputMode == mode)
            {
                return;
            }

            // Stopping under the old mode tears down the old connection type before the mode
            // changes and Start builds the new one.
            if (AllowHostInput)
            {
                Stop();
            }

            _remoteInputMode = mode;

            if (AllowHostInput)
            {
                Start();
            }

            NotifyPropertyChanged(nameof(RemoteInputMode), nameof(ShowIpSelection));
        }

        private void SetLocalIpAddress(IPAddress localIpAddress)
        {
            // A null address is ignored, as is setting the address that is already current.
            if (localIpAddress == null || LocalIpAddress.Equals(localIpAddress))
            {
                return;
            }

            // In Custom mode the subclass owns the connection, so only the adapter address changes
            // and nothing restarts.
            if (_remoteInputMode == RemoteInputMode.Custom)
            {
                _networkAdapter.CurrentIpAddress = localIpAddress;
            }
            else
            {
                if (AllowHostInput)
                {
                    Stop();
                }

                _networkAdapter.CurrentIpAddress = localIpAddress;

                if (AllowHostInput)
                {
                    Start();
                }
            }

            NotifyPropertyChanged(nameof(LocalIpAddress));
        }

        /// <summary>
        /// Like SetLocalIpAddress: Custom mode just stores the port, and the UDP modes reconnect on
        /// the new port when input is allowed.
        /// </summary>
        private void SetRemoteConsolePort(int port)
        {
            if (_consolePort == port)
            {
                return;
            }

            if (_remoteInputMode == RemoteInputMode.Custom)
            {
                _consolePort = port;
            }
            else
            {
                if (AllowHostInput)
                {
                    Stop();
                }

                _consolePort = port;

                if (AllowHostInput)
                {
                    Start();
                }
            }

            NotifyPropertyChanged(nameof(ConsolePort));
        }
        #endregion // Functions

        #region Helper Functions
        /// <summary>
        /// Builds a new list on each read of LocalIpAddresses, pairing each local address with the
        /// first network interface that has it as a unicast address, or null when none does.
        /// </summary>
        private IReadOnlyList<IpAddressViewModel> GetIpViewModels()
        {
            return DefaultNetworkAdapter.GetLocalIpAddresses().Select(ip => new IpAddressViewModel(ip,
                NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(x =>
                    x.GetIPProperties().UnicastAddresses.Any(t => Equals(t.Address, ip))))).ToList();
        }
        #endregion // Helper Functions
    }
}
