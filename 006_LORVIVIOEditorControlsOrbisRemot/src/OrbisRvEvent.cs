using System;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Handles events sent out from the remote viewer.
    /// </summary>
    public class OrbisRvEvent : RvCApi64.IRvEvent
    {
        #region Fields
        /// <summary>
        /// Delegate method that gives us access to the remote viewer
        /// view model.
        /// </summary>
        private Func<OrbisRemoteViewModel> _delegate;

        /// <summary>
        /// UI flag.
        /// </summary>
        private bool _hasUi;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// Sets the delegate.
        /// </summary>
        /// <param name="del">Delegate to call to access the remote viewer view model.</param>
        /// <param name="hasUi">Flag to indicate whether there is a view UI.</param>
        public OrbisRvEvent(Func<OrbisRemoteViewModel> del, bool hasUi = true)
        {
            _delegate = del;
            _hasUi = hasUi;
        }
        #endregion

        #region IRvEvent Methods

        /// <summary>
        /// Called when an RV event occurs.
        /// </summary>
        public void OnRvEvent(RvCApi64.SceRvEventId eventId, ref object pEventData, ulong userData)
        {
            if (eventId == RvCApi64.SceRvEventId.SCE_RV_EVENT_SESSION_STATUS_UPDATE)
            {
                // For status updates, the event payload is a boxed status value.
                RvCApi64.SceRvSessionStatus status = (RvCApi64.SceRvSessionStatus)Convert.ToInt32(pEventData);

                if (_hasUi)
                {
                    // COM callbacks can arrive off the UI thread, and SetSessionStatus touches
                    // UI-bound properties and commands, so it is marshalled when a UI exists.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => _delegate.Invoke()?.SetSessionStatus(status));
                }
                else
                {
                    // Without a UI the status is applied on the callback thread directly.
                    _delegate.Invoke()?.SetSessionStatus(status);
                }
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisRvEvent {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
