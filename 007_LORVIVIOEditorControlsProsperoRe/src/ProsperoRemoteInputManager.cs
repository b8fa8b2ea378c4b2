using ProsperoTMLib;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using System;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    /// <summary>
    /// Sends gamepad and touch input to a Prospero target through the controller playback
    /// interface; Custom is the default mode, listed as Native SDK.
    /// </summary>
    public class ProsperoRemoteInputManager : ConsoleRemoteInputManager
    {
        #region Constants
        /// <summary>
        /// The default value for the <see cref="ConsoleRemoteInputManager.ActiveModes"/> property.
        /// </summary>
        public const RemoteInputMode DefaultInputMode = RemoteInputMode.Custom;
        #endregion

        #region Fields
        /// <summary>
        /// The Prospero controller object for sending input.
        /// </summary>
        private IController _controller;
        #endregion

        #region Constructor
        /// <summary>
        /// Initialises a new instance of the <see cref="ProsperoRemoteInputManager"/> class.
        /// </summary>
        /// <param name="log">
        ///   A valid log object.
        /// </param>
        public ProsperoRemoteInputManager(ILog log)
            : base(ProsperoRemoteInputManager.DefaultInputMode, log)
        {
            // Registers the extra mode with its display name next to whatever modes the base class
            // already lists.
            RemoteInputModes.Add(RemoteInputMode.Custom, "Native SDK");
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Called when the input should start sending new requests.
        /// </summary>
        protected override void OnStart()
        {
            ProsperoTargetModel model = Target as ProsperoTargetModel;
            // A target of any other kind leaves _controller null, so OnUpdateConsole and OnStop
            // then do nothing.
            if (model == null)
            {
                return;
            }

            try
            {
                _controller = model.Target.GetControllerInterface();
                _controller.StartPlayback(eControllerDevice.CONTROLLER_DEVICE_ALL);
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to start the Prospero playback feature.");
                // Clearing the controller on failure turns later updates into no-ops rather than
                // repeating the same exception every frame.
                _controller = null;
            }
        }

        /// <summary>
        /// Returns the game pad layout structure to use to
        /// update the console with new data.
        /// </summary>
        /// <returns>
        /// A new game pad layout used how to structure shared memory for the GP Service.
        /// </returns>
        protected override IGamePadLayout GetGamePadLayout()
        {
            return new PlayStationGamePadLayout();
        }

        /// <summary>
        /// Updates the target console with the specified game pad layouts.
        /// </summary>
        /// <param name="gamePadLayouts">
        /// The list of controllers to update the console with. This list can contain null entries.
        /// </param>
        /// <param name="availableLayouts">
        /// The available number of layouts to write into.
        /// </param>
        protected override void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
            if (_controller == null)
            {
                return;
            }

            try
            {
                IControllerVariantDataCollection controllers = _controller.AllocateControllerVariantDataCollection();
                // Null entries and layouts of another type are skipped, so the collection may end
                // up holding fewer controllers than there are layouts.
                for (int i = 0; i < gamePadLayouts.Length; i++)
                {
                    PlayStationGamePadLayout layout = gamePadLayouts[i] as PlayStationGamePadLayout;
                    if (layout == null)
                    {
                        continue;
                    }

                    IControllerVariantData controllerData = _controller.AllocateControllerVariantData();
                    IControllerSample sample = _controller.AllocateControllerSample();
                    ITouchData touchData = _controller.AllocateTouchData();

                    // Gather all of the touch data
                    for (int j = 0; j < layout.TouchLayouts.Length; j++)
                    {
                        PlayStationGamePadTouchLayout touchLayout = layout.TouchLayouts[j];
                        // Only touches that currently have input become touch points; an empty
                        // TouchData is still attached to the sample.
                        if (touchLayout == null || !touchLayout.HasInput)
                        {
                            continue;
                        }

                        ITouchPoint touchpoint = _controller.AllocateTouchPoint();
                        touchpoint.X = touchLayout.X;
                        touchpoint.Y = touchLayout.Y;
                        touchpoint.Id = touchLayout.ID;
                        touchData.TouchPoints.Add(touchpoint);
                    }

                    // The pad index is clamped into 0..MaxConsoleGamePadIndex, so an index past
                    // the console's range drives the last pad instead of failing; with a maximum
                    // of 3, index 5 becomes 3.
                    sample.ControllerNumber = layout.PadIndex.Clamp(0u, base.MaxConsoleGamePadIndex);
                    sample.Buttons = layout.Buttons;
                    sample.LX = layout.LX;
                    sample.LY = layout.LY;
                    sample.RX = layout.RX;
                    sample.RY = layout.RY;
                    sample.L2Analog = layout.L2;
                    sample.R2Analog = layout.R2;
                    sample.TouchData.Add(touchData);

                    controllerData.SetData(0L, sample);
                    controllers.Add(controllerData);
                }
                // Playback is only sent when at least one layout was converted, so a frame with no
                // usable pads sends nothing.
                if (controllers.Count > 0)
                {
                    _controller.PlaybackData(1, controllers);
                }
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "An exception occurred whilst updating the console.");
                // Any failure part-way drops the controller, which stops all further input until
                // OnStart runs again.
                _controller = null;
            }
        }

        /// <summary>
        /// Called when the input should stop sending new requests.
        /// </summary>
        protected override void OnStop()
        {
            // The null check makes a second stop, or a stop after a failed start, do nothing.
            if (Target is ProsperoTargetModel == false || _controller == null)
            {
                return;
            }

            try
            {
                _controller.StopPlayback(0);
                // The controller is only cleared once StopPlayback succeeds; if it throws, the
                // reference is kept.
                _controller = null;
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to stop the Prospero playback feature.");
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.ProsperoRemoteViewer.ProsperoRemoteInputManager {Class}
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer {Namespace}
