/*
 * Base for the concrete pads. It holds the port index, the enabled flag and the pending-input
 * state shared by SceGamePad and XboxGamePad. Subclasses call SetHasInput from Update on the
 * polling thread. The flag changes at once in _hasPendingInputImmediate, which layouts read, and
 * later in HasPendingInputThisUpdate through the UI dispatcher, where the base class's SetProperty
 * stores it.
 */
namespace LORVIVIO.Editor.Controls.GamePads
{
    using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;

    /// <summary>
    /// 
    /// </summary>
    public abstract class GamePad : NotifyPropertyChangedBase, IGamePad
    {
        #region Private Members
        /// <summary>
        /// 
        /// </summary>
        private bool _hasPendingInput;

        /// <summary>
        /// 
        /// </summary>
        private bool _hasPendingInputImmediate;
        #endregion // Private Members

        #region Abstract Members
        /// <summary>
        /// 
        /// </summary>
        public abstract bool IsConnected
        {
            get;
        }

        /// <summary>
        /// 
        /// </summary>
        public abstract bool HasInputChangedThisUpdate
        {
            get;
        }

        /// <summary>
        /// 
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// 
        /// </summary>
        public abstract bool Update(IGamePadLayout gamePadLayout);

        /// <summary>
        /// 
        /// </summary>
        public abstract bool Disconnect();
        #endregion // Abstract Members

        #region Public Members
        /// <summary>
        /// 
        /// </summary>
        public uint GamePadPortIndex { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool HasPendingInputThisUpdate
        {
            get
            {
                return _hasPendingInput;
            }
            private set
            {
                SetProperty(ref _hasPendingInput, value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool HasPendingInputThisUpdateImmediate
        {
            get
            {
                return _hasPendingInputImmediate;
            }
        }
        #endregion // Public Members

        #region Constructor(s)
        /// <summary>
        /// 
        /// </summary>
        public GamePad()
        {
            // New pads sit on port index 0 and start disabled, so GamePadManager only takes their
            // input while AutoDetectGamePadInput is true.
            GamePadPortIndex = 0;
            IsEnabled = false;
            _hasPendingInput = false;
        }
        #endregion // Constructor(s)

        #region Protected Functions
        /// <summary>
        /// 
        /// </summary>
        protected void SetHasInput(bool hasInput)
        {
            // An unchanged value returns before dispatching, so only a change queues a UI post,
            // not every poll.
            if (_hasPendingInputImmediate == hasInput)
            {
                return;
            }

            // Set on the calling thread before the post, so a layout filled right after this call
            // already sees the new value.
            _hasPendingInputImmediate = hasInput;
            // The lambda captures hasInput, so each queued post applies the value from its own
            // call rather than the latest one.
            DispatcherHelper.BeginInvokeOnUI(() => { HasPendingInputThisUpdate = hasInput; }, System.Windows.Threading.DispatcherPriority.Normal);
        }
        #endregion // Protected Functions
    }
}
