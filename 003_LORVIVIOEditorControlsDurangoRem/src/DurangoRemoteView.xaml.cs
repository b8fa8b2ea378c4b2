using System.Windows;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;

namespace LORVIVIO.Editor.Controls.DurangoRemoteViewer
{
    /// <summary>
    /// Represents a Xbox One remote viewer control.
    /// </summary>
    public partial class DurangoRemoteView : RsUserControl
    {
        #region Fields
        /// <summary>
        /// Private field indicating whether the remote viewer control has been
        /// created.
        /// </summary>
        private bool _created;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the <see cref="DurangoRemoteView"/> class.
        /// </summary>
        public DurangoRemoteView()
        {
            InitializeComponent();

            // This must be set before the view model gets the player in Create.
            this.Player.UseEmbeddedWindow = true;
            this._created = false;

            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Hands the player to the view model and, when AutoPlay is set, starts the selected target
        /// at once. It does nothing until the DataContext is a DurangoRemoteViewModel.
        /// </summary>
        private void Create()
        {
            if (DataContext == null)
            {
                return;
            }

            DurangoRemoteViewModel vm = (DataContext as DurangoRemoteViewModel);
            if (vm == null)
            {
                return;
            }

            vm.Create(this.Player);
            // Set before autoplay so that a DataContext change raised during play treats this view
            // as already created.
            this._created = true;

            if (vm.AutoPlay)
            {
                vm.Play(vm.SelectedTarget);
            }
        }
        #endregion

        #region Event Handlers
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The guard keeps a repeated Loaded event, for example after the control is
            // re-parented, from creating twice.
            if (DataContext == null || this._created)
            {
                return;
            }

            Create();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A view that was already created is rebuilt here, and a loaded view is created for a
            // first DataContext; a first DataContext set before loading is left to OnLoaded.
            if (this._created || this.IsLoaded)
            {
                this._created = false;
                // If the control is not loaded yet, clearing the flag lets OnLoaded create against
                // the new view model later.
                if (this.IsLoaded)
                {
                    Create();
                }
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.DurangoRemoteViewer.DurangoRemoteView {Class}
} // LORVIVIO.Editor.Controls.DurangoRemoteViewer {Namespace}
