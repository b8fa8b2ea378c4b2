using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Input related operations for the Orbis remote viewer.
    /// </summary>
    public class OrbisRemoteInputManager : ConsoleRemoteInputManager
    {
        /// <summary>
        /// Orbis input mode to use by default.
        /// </summary>
        public const RemoteInputMode DefaultInputMode = RemoteInputMode.Custom;

        /// <summary>
        /// Initializes a new instance of the <see cref="OrbisRemoteInputManager"/> class.
        /// </summary>
        public OrbisRemoteInputManager(ILog log)
            : base(DefaultInputMode, log)
        {
            // Custom stays the default mode; this only makes the native SDK path selectable under
            // its own display label.
            this.RemoteInputModes.Add(RemoteInputMode.Custom, "Native SDK");
        }

        /// <summary>
        /// Prepares the game side for remote input from the tool.
        /// </summary>
        protected override void OnStart()
        {
            // Input forwarding only works against Orbis targets; any other target type leaves the
            // console untouched.
            OrbisTargetModel model = this.Target as OrbisTargetModel;
            if (model == null)
            {
                return;
            }

            try
            {
                // uint.MaxValue is passed as the playback argument. Failures are logged rather
                // than thrown, so input start never aborts the viewer.
                model.Target.ControllerInterface.StartPlayback(uint.MaxValue);
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to start the Orbis playback feature.");
            }
        }

        /// <summary>
        /// Every pad is represented with the PlayStation layout, which is the only layout type
        /// OnUpdateConsole accepts.
        /// </summary>
        protected override IGamePadLayout GetGamePadLayout()
        {
            return new PlayStationGamePadLayout();
        }

        /// <summary>
        /// availableLayouts sizes the state buffer. Slot i of that buffer is filled from
        /// gamePadLayouts[i], so gamePadLayouts must not be longer than availableLayouts, or the
        /// write overflows the buffer.
        /// </summary>
        protected override void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
            OrbisTargetModel model = (this.Target as OrbisTargetModel);
            if (model == null)
            {
                return;
            }

            // Use a cached target variable to avoid the code repetitively calling the getter function.
            ortmapix64.ITarget target = model.Target;
            try
            {
                // Create a new buffer for all controller states for the given connected pads.
                //    Note: All of these states need to be arranged in a way that satisfies
                //          Orbis requirement that each state contains controller data for pad 0 to N,
                //          where N is the greater pad number.
                var states = new ortmapix64.IControllerState[availableLayouts];
                // Skipped or non-PlayStation layouts leave their slot null, yet the whole array is
                // still sent.
                for (int i = 0; i < gamePadLayouts.Length; i++)
                {
                    // If this layout is not of the right type, skip it.
                    var layout = gamePadLayouts[i] as PlayStationGamePadLayout;
                    if (layout == null)
                    {
                        continue;
                    }

                    // Fill in controller data.
                    ortmapix64.IControllerState state = target.ControllerInterface.AllocControllerState();
                    ortmapix64.IControllerData data = target.ControllerInterface.AllocControllerData();
                    ortmapix64.ITouchData touchData = target.ControllerInterface.AllocTouchData();

                    // Fill in touch data.
                    var touchPoints = new List<object>();
                    for (int j = 0; j < layout.TouchLayouts.Length; j++)
                    {
                        PlayStationGamePadTouchLayout touchLayout = layout.TouchLayouts[j];
                        // Only touch points with active input are sent; an idle touch pad yields
                        // an empty point array, not a missing one.
                        if (touchLayout == null || !touchLayout.HasInput)
                        {
                            continue;
                        }

                        ortmapix64.ITouchPoint point = target.ControllerInterface.AllocTouchPoint();
                        point.X = touchLayout.X;
                        point.Y = touchLayout.Y;
                        point.Id = touchLayout.ID;
                        touchPoints.Add(point);
                    }

                    touchData.TouchPoints = touchPoints.ToArray();

                    // Pad indices beyond the console's maximum are clamped onto the highest pad
                    // rather than dropped. For example, with a maximum of 3, pad 5 drives pad 3.
                    data.ControllerNumber = layout.PadIndex.Clamp(0U, this.MaxConsoleGamePadIndex);
                    data.Buttons = layout.Buttons;
                    data.LX = layout.LX;
                    data.LY = layout.LY;
                    data.RX = layout.RX;
                    data.RY = layout.RY;
                    data.L2Analog = layout.L2;
                    data.R2Analog = layout.R2;
                    data.TouchData = new object[] { touchData };

                    // Each state carries exactly one controller data entry, placed in slot 0; the
                    // pad number travels in ControllerNumber.
                    state.SetData(0, data);
                    states[i] = state;
                }

                // Update the game side now the buffer has been filled.
                if (states.Length > 0)
                {
                    // Nothing is sent when availableLayouts is zero.
                    target.ControllerInterface.PlaybackData(1, states);
                }
            }
            catch (Exception ex)
            {
                // Update failures are logged per frame and swallowed, so one bad update does not
                // stop later ones.
                _log.ToolException(ex, "An exception occurred whilst updating the console.");
            }
        }

        /// <summary>
        /// Disables any changes made to support the remote input manager.
        /// </summary>
        protected override void OnStop()
        {
            OrbisTargetModel model = this.Target as OrbisTargetModel;
            if (model == null)
            {
                return;
            }

            try
            {
                // Stop failures are only logged, so shutdown continues even if the console rejects
                // the call.
                model?.Target.ControllerInterface.StopPlayback();
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, "Unable to stop the Orbis playback feature.");
            }
        }
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisRemoteInputManager {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
