using ProsperoRVAPILib;
using System;
using System.Linq;
using System.Windows.Threading;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    /// <summary>
    /// Event handler for callbacks from the Prospero remote viewing SDK.
    /// </summary>
    public class ProsperoRvEventHandler : IProsperoRvEvent
    {
        #region Fields
        /// <summary>
        /// Delegate function used to access the associated view model.
        /// </summary>
        private Func<ProsperoRemoteViewModel> _delegate;

        /// <summary>
        /// Flag determining whether the event handler relies on the UI thread.
        /// </summary>
        private bool _hasUi;
        #endregion // Fields

        #region Constructor(s)
        /// <summary>
        /// Initialises a new instance of the Prospero event handler class.
        /// </summary>
        public ProsperoRvEventHandler(Func<ProsperoRemoteViewModel> del, bool hasUi = true)
        {
            _delegate = del;
            _hasUi = hasUi;
        }
        #endregion // Constructor(s)

        #region IProsperoRvEvent Implementation
        /// <summary>
        /// Run on session event callbacks.
        /// </summary>
        public void OnRvEvent(SceProsperoRvEventId eventId, ref object pEventData, UInt64 userData)
        {
            // Only session status changes are handled; all other events are ignored.
            if (eventId != SceProsperoRvEventId.SCE_PROSPERO_RV_EVENT_SESSION_STATUS)
                return;

            // The status is read here on the callback thread, so each closure below captures a
            // fixed value rather than the event data.
            SceProsperoRvSessionStatus sessionStatus = (SceProsperoRvSessionStatus)Convert.ToInt32(pEventData);

            if (_hasUi == true)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ProsperoRemoteViewModel viewModel = _delegate();
                    viewModel?.SetSessionStatus(sessionStatus);
                });
            }
            else
            {
                // Without a UI the view model is updated directly on the SDK callback thread.
                ProsperoRemoteViewModel viewModel = _delegate();
                viewModel?.SetSessionStatus(sessionStatus);
            }
        }
        #endregion // IProsperoRvEvent Implementation
    } // ProsperoRemoteViewer.ProsperoRvEventHandler {Class}
} // ProsperoRemoteViewer {Namespace}
