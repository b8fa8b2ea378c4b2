using System;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Editor.Controls.MediaPlayer;
using LORVIVIO.Interop.Microsoft.Xbox.XTF;
using Structures = LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using GamePadUtils = LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads.Utils;

namespace LORVIVIO.Editor.Controls.DurangoRemoteViewer
{
    /// <summary>
    /// Provides a simple remote input manger.
    /// </summary>
    public class DurangoRemoteInputManager : ConsoleRemoteInputManager
    {
        #region Fields
        /// <summary>
        /// The default input mode for this manager.
        /// </summary>
        public const RemoteInputMode DefaultInputMode = RemoteInputMode.Custom;

        /// <summary>
        /// The input client that represents the physical target device.
        /// </summary>
        private XboxInputClient _inputClient;

        /// <summary>
        /// The ids that identify each of the virtual gamepads.
        /// </summary>
        private ulong[] _ids = new ulong[4];
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the <see cref="DurangoRemoteInputManager"/> class.
        /// </summary>
        /// <param name="log">
        /// The log object that all messages will be written to.
        /// </param>
        public DurangoRemoteInputManager(ILog log)
            : base(DefaultInputMode, log)
        {
            // The added entry offers the console's own SDK input path alongside the base
            // remote input modes, so the user can pick any of them.
            RemoteInputModes.Add(RemoteInputMode.Custom, "Native SDK");
        }
        #endregion Constructors

        #region Overrides
        /// <summary>
        /// Called when this input manager has started engaging with the remote server.
        /// </summary>
        protected override void OnStart()
        {
            // A new client is made on every start; OnStop releases it and clears the field, so a
            // start after a stop never reuses a released client.
            _inputClient = new XboxInputClient();
            string ip = Target.IpAddress.ToString();
            // On failure the client stays assigned but unconnected and every id stays zero, so
            // later reports go to pad id zero and fail.
            if (!_inputClient.Create(ip))
            {
                _log.ToolError("Failed to create an input client for console: {0}", ip);
                return;
            }
            // Gamepads left connected by an earlier session are dropped first, so the four created
            // here are the only virtual pads on the console.
            _inputClient.DisconnectAllGamepads();
            for (int i = 0; i < _ids.Length; i++)
            {
                ulong gamepadId = 0;
                // A pad that fails to connect keeps id zero in its slot; the loop carries on so
                // the remaining pads can still be used.
                if (!_inputClient.ConnectGamepad(ref gamepadId))
                {
                    _log.ToolError("Failed to create a virtual gamepad {0} for console: {1}", i, ip);
                    continue;
                }
                _ids[i] = gamepadId;
            }
        }

        /// <summary>
        /// Called when this input manager has stopped engaging with the remote server.
        /// </summary>
        protected override void OnStop()
        {
            if (_inputClient != null)
            {
                // Every slot is disconnected, including slots still holding zero because their
                // connect failed.
                for (var i = 0; i < _ids.Length; i++)
                {
                    _inputClient.DisconnectGamepad(_ids[i]);
                }

                _inputClient.Release();
                _inputClient = null;
            }
            // A fresh array of the same length (four) leaves no stale ids for the next start.
            _ids = new ulong[_ids.Length];
        }

        /// <summary>
        /// Gets the new gamepad layout for the device that this input manager supports.
        /// </summary>
        /// <returns>
        /// The new gamepad layout for the device that this input manager supports.
        /// </returns>
        protected override Structures.IGamePadLayout GetGamePadLayout()
        {
            return new Structures.XboxGamePadLayout();
        }

        /// <summary>
        /// Gets called when the console should be updated so
        /// that it is in the correct state.
        /// </summary>
        /// <param name="gamePadLayouts">
        /// A collection of the game pad layouts.
        /// </param>
        /// <param name="availableLayouts">
        /// The number of layouts that are available to be used.
        /// </param>
        protected override void OnUpdateConsole(Structures.IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
            // Nothing is sent while no console is selected.
            if (Target == null)
            {
                return;
            }

            try
            {
                var report = new XboxGamepadReport();
                for (int i = 0; i < gamePadLayouts.Length; i++)
                {
                    // Layouts that are not Xbox layouts are skipped, so a mixed array only drives
                    // the pads it can describe.
                    var gamepadLayout = gamePadLayouts[i] as Structures.XboxGamePadLayout;
                    if (gamepadLayout == null)
                    {
                        continue;
                    }

                    report.Buttons = ConvertXboxButtonsToXTFButtons(gamepadLayout.Buttons);
                    report.LeftThumbstickX = gamepadLayout.LeftThumbstickX;
                    // The Y axis is flipped: -32768 maps to 32767 and 32767 maps to -32768, so
                    // pushing up on one side reads as the opposite sign on the console. X axes
                    // pass through unchanged.
                    report.LeftThumbstickY = (short)GamePadUtils.RemapRange(gamepadLayout.LeftThumbstickY, -32768, 32767, 32767, -32768);
                    report.RightThumbstickX = gamepadLayout.RightThumbstickX;
                    report.RightThumbstickY = (short)GamePadUtils.RemapRange(gamepadLayout.RightThumbstickY, -32768, 32767, 32767, -32768);
                    report.LeftTrigger = gamepadLayout.LeftTrigger;
                    report.RightTrigger = gamepadLayout.RightTrigger;
                    // PadIndex selects the virtual pad, so it must lie in 0 to 3; any other value
                    // throws and is caught below, which ends the loop for the rest of the layouts
                    // in this update.
                    if (!_inputClient.SendGamepadReport(_ids[gamepadLayout.PadIndex], report))
                    {
                        _log.ToolError("Failed to send a virtual gamepad {0} report for console: {1}", gamepadLayout.PadIndex, Target.IpAddress.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "An exception occurred whilst updating the console.");
            }
        }
        #endregion Overrides

        #region Private Functions
        /// <summary>
        /// Converts a set of winforms buttons value into a Xbox Tools
        /// Framework (XTF) buttons value.
        /// </summary>
        /// <param name="buttons">
        /// The winforms buttons values.
        /// </param>
        /// <returns>
        /// The converted Xbox Tools Framework (XTF) buttons value.
        /// </returns>
        private static ushort ConvertXboxButtonsToXTFButtons(ushort buttons)
        {
            // Shortcut for the common case where no button is held.
            if (buttons == 0)
            {
                return 0;
            }
            
            // Each source button is tested on its own and mapped to a single XTF bit, so the two
            // bit layouts may differ in order; for example A alone gives 0x0010 and A with Start
            // gives 0x0014.
            return (ushort)
                (
                0 |
                ((buttons & (ushort)Structures.XboxButton.DpadUp) != 0 ? XboxGamepadButtons.DPAD_UP : 0) |
                ((buttons & (ushort)Structures.XboxButton.DpadLeft) != 0 ? XboxGamepadButtons.DPAD_LEFT : 0) |
                ((buttons & (ushort)Structures.XboxButton.DpadDown) != 0 ? XboxGamepadButtons.DPAD_DOWN : 0) |
                ((buttons & (ushort)Structures.XboxButton.DpadRight) != 0 ? XboxGamepadButtons.DPAD_RIGHT : 0) |
                ((buttons & (ushort)Structures.XboxButton.Start) != 0 ? XboxGamepadButtons.MENU : 0) |
                ((buttons & (ushort)Structures.XboxButton.Back) != 0 ? XboxGamepadButtons.VIEW : 0) |
                ((buttons & (ushort)Structures.XboxButton.LeftShoulder) != 0 ? XboxGamepadButtons.LEFT_SHOULDER : 0) |
                ((buttons & (ushort)Structures.XboxButton.RightShoulder) != 0 ? XboxGamepadButtons.RIGHT_SHOULDER : 0) |
                ((buttons & (ushort)Structures.XboxButton.LeftThumb) != 0 ? XboxGamepadButtons.LEFT_THUMBSTICK : 0) |
                ((buttons & (ushort)Structures.XboxButton.RightThumb) != 0 ? XboxGamepadButtons.RIGHT_THUMBSTICK : 0) |
                ((buttons & (ushort)Structures.XboxButton.A) != 0 ? XboxGamepadButtons.A : 0) |
                ((buttons & (ushort)Structures.XboxButton.B) != 0 ? XboxGamepadButtons.B : 0) |
                ((buttons & (ushort)Structures.XboxButton.X) != 0 ? XboxGamepadButtons.X : 0) |
                ((buttons & (ushort)Structures.XboxButton.Y) != 0 ? XboxGamepadButtons.Y : 0)
                );
        }
        #endregion Private Functions
    } // LORVIVIO.Editor.Controls.DurangoRemoteViewer.DurangoRemoteInputManager {Class}
} // LORVIVIO.Editor.Controls.DurangoRemoteViewer {Namespace}
