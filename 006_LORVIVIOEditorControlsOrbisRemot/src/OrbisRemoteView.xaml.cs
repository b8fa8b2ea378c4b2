using System.Windows;
using System.Windows.Interop;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Interaction logic for <see cref="OrbisRemoteView"/> user control.
    /// </summary>
    public partial class OrbisRemoteView : RsUserControl
    {
        #region Fields
        /// <summary>
        /// Private reference to the remote viewer event handler object.
        /// </summary>
        private OrbisRvEvent _eventHandler;
        #endregion

        /// <summary>
        /// Creation is driven by both Loaded and DataContextChanged, because the view model may
        /// arrive before or after the control enters the tree.
        /// </summary>
        public OrbisRemoteView()
        {
            InitializeComponent();

            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Determines whether the remote viewer should be created now.
        /// </summary>
        /// <param name="sender">Object that fired the method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.CreateIfRequired();
        }

        /// <summary>
        /// Shuts down the game view port.
        /// </summary>
        /// <param name="sender">Object that fired the method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            OrbisRemoteViewModel vm = DataContext as OrbisRemoteViewModel;
            // The remote view is torn down on unload only if it was created and the view model
            // does not ask to keep it alive across reloads.
            if (vm == null || vm.Created == false)
            {
                return;
            }

            if (vm.KeepRemoteViewAlive == false)
            {
                vm.Shutdown();
            }
        }

        /// <summary>
        /// Determines whether we should shut down game view port.
        /// </summary>
        /// <param name="sender">Object that fired the method.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OrbisRemoteViewModel oldVm = e.OldValue as OrbisRemoteViewModel;
            OrbisRemoteViewModel newVm = this.DataContext as OrbisRemoteViewModel;

            // The previous view model's context is released before the new one is created, so one
            // control never holds two live contexts.
            if (oldVm?.Created == true)
            {
                oldVm.Shutdown();
            }

            // With no previous model, an already created incoming model is shut down so it gets
            // recreated against this control's window handle.
            if (oldVm == null && newVm?.Created == true)
            {
                newVm.Shutdown();
            }

            // Before Loaded, the host handle may not exist yet; OnLoaded performs the creation
            // instead.
            if (this.IsLoaded)
            {
                this.CreateIfRequired();
            }
        }

        /// <summary>
        /// Determines whether the remote view needs creating now.
        /// </summary>
        private void CreateIfRequired()
        {
            OrbisRemoteViewModel vm = DataContext as OrbisRemoteViewModel;

            if (vm == null || vm.Created == true)
            {
                return;
            }

            // Create event handler object, before creating the remote view.
            if (_eventHandler == null)
            {
                // The handler resolves the view model lazily through DataContext, so one handler
                // instance stays valid across data context changes.
                _eventHandler = new OrbisRvEvent(() => this.DataContext as OrbisRemoteViewModel);
            }

            // Auto play only runs when context creation succeeded.
            if(vm.Create(ViewportHost.HostHandle, _eventHandler) && vm.AutoPlay)
            {
                vm.Play(vm.SelectedTarget);
            }
        }
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisRemoteView {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
