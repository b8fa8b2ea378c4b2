using ProsperoRVAPILib;
using System.Windows;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    /// <summary>
    /// The user control that contains the Prospero remote viewer control.
    /// </summary>
    public partial class ProsperoRemoteView : RsUserControl
    {
        #region Fields
        /// <summary>
        /// Event handler for the remote view callbacks - this is held so that they aren't
        /// garbage collected.
        /// </summary>
        private ProsperoRvEventHandler _eventHandler;
        #endregion // Fields

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the Prospero remote view class.
        /// </summary>
        public ProsperoRemoteView()
        {
            InitializeComponent();
            // Creation waits for Loaded because it needs the viewport host's window handle.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }
        #endregion // Constructor(s)

        #region Event Handlers
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CreateIfRequired();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ProsperoRemoteViewModel viewModel = DataContext as ProsperoRemoteViewModel;
            if (viewModel == null || viewModel.Created == false)
            {
                return;
            }

            // With KeepRemoteViewAlive set, the session outlives the control, so it can be
            // reattached when the control loads again.
            if (viewModel.KeepRemoteViewAlive == false)
            {
                viewModel.Shutdown();
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ProsperoRemoteViewModel oldViewModel = e.OldValue as ProsperoRemoteViewModel;
            ProsperoRemoteViewModel newViewModel = DataContext as ProsperoRemoteViewModel;

            // Whatever view model was detached is shut down, so a context switch never leaves the
            // old session running unseen.
            if (oldViewModel?.Created == true)
            {
                oldViewModel.Shutdown();
            }

            // When there was no previous view model but the new one is already created, it is shut
            // down so the create below builds it again against this control's host.
            if (oldViewModel == null && newViewModel?.Created == true)
            {
                newViewModel.Shutdown();
            }

            // Before Loaded the host handle is not ready; OnLoaded does the creation in that case.
            if (IsLoaded)
            {
                CreateIfRequired();
            }
        }
        #endregion // Event Handlers

        #region Helper Functions
        /// <summary>
        /// Creates the underlying remote view projection if required, along with the event handler.
        /// </summary>
        private void CreateIfRequired()
        {
            ProsperoRemoteViewModel viewModel = DataContext as ProsperoRemoteViewModel;
            // Create is only called once per view model; an already-created one is left as it is.
            if (viewModel == null || viewModel.Created == true)
            {
                return;
            }

            if (_eventHandler == null)
            {
                // One handler is reused for the control's lifetime and resolves the current
                // DataContext lazily, so later context changes are seen without rebuilding it.
                _eventHandler = new ProsperoRvEventHandler(() => (DataContext as ProsperoRemoteViewModel));
            }

            // Auto-play only starts when creation succeeded.
            if (viewModel.Create(ViewportHost.HostHandle, _eventHandler) == true && viewModel.AutoPlay == true)
            {
                viewModel.Play(viewModel.SelectedTarget, true);
            }
        }
        #endregion // Helper Functions
    } // ProsperoRemoteViewer
}
