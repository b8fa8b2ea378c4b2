/*
 * Collects input from every SCE and XInput pad and forwards it, one layout per console port,
 * either to a subclass or to a console over UDP. The constructor builds the pad list and starts a
 * 5-second timer that connects pads and keeps AvailableGamePads in step. Start, which
 * AllowHostGamePad gates, opens the remote link or calls OnStart, then runs Update on a background
 * task. Stop cancels and awaits that task, then closes the link or calls OnStop. Changing the
 * mode, or the port in RemoteXInput mode, restarts hosting when it is allowed.
 */
namespace LORVIVIO.Editor.Controls.GamePads
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Threading;
    using LORVIVIO.Base.Logging;
    using LORVIVIO.Editor;
    using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
    using LORVIVIO.Interop.SCE;

    /// <summary>
    /// 
    /// </summary>
    public abstract class GamePadManager : IDisposable
    {
        #region Constants
        /// <summary>
        /// Used until ConsolePort is set. ConsoleRemoteXInput also binds its local socket to this
        /// same port.
        /// </summary>
        private const int DefaultConsoleRemoteXInputPort = 27123;
        #endregion // Constants

        #region Protected Members
        /// <summary>
        /// 
        /// </summary>
        protected ILog _log;
        #endregion // Protected Members

        #region Private Members
        /// <summary>
        /// 
        /// </summary>
        private ConsoleRemoteXInput _consoleRemoteXInput;

        /// <summary>
        /// 
        /// </summary>
        private RemoteGamePadMode _remoteMode;

        /// <summary>
        /// 
        /// </summary>
        private Dictionary<RemoteGamePadMode, string> _remoteModes;

        /// <summary>
        /// 
        /// </summary>
        private List<IGamePad> _gamePads;

        /// <summary>
        /// 
        /// </summary>
        private ObservableCollection<IGamePad> _availableGamePads;

        /// <summary>
        /// 
        /// </summary>
        private int _consolePort;

        /// <summary>
        /// 
        /// </summary>
        private bool _allowHostGamePad;

        /// <summary>
        /// 
        /// </summary>
        private bool _allowGamePadsWithoutFocus;

        /// <summary>
        /// 
        /// </summary>
        private System.Timers.Timer _availableGamePadsTimer;

        /// <summary>
        /// 
        /// </summary>
        private Task _gamePadsUpdateTask;

        /// <summary>
        /// 
        /// </summary>
        private CancellationTokenSource _gamePadsUpdateCancelToken;
        #endregion // Private Members

        #region Abstract Methods
        /// <summary>
        /// 
        /// </summary>
        protected abstract void OnStart();

        /// <summary>
        /// 
        /// </summary>
        protected abstract void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts);

        /// <summary>
        /// 
        /// </summary>
        protected abstract void OnStop();

        /// <summary>
        /// 
        /// </summary>
        protected abstract IGamePadLayout GetGamePadLayout();
        #endregion // Abstract Methods

        #region Public Members
        /// <summary>
        /// 
        /// </summary>
        public RemoteGamePadMode RemoteGamePadMode
        {
            get
            {
                return _remoteMode;
            }
            set
            {
                SetRemoteGamePadMode(value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public Dictionary<RemoteGamePadMode, string> RemoteGamePadModes
        {
            get
            {
                return _remoteModes;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<IGamePad> GamePads
        {
            get
            {
                return _gamePads;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public ObservableCollection<IGamePad> AvailableGamePads
        {
            get
            {
                return _availableGamePads;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public uint MaxConsoleGamePadIndex
        {
            get
            {
                // Serves as the length of the per-port layout array in Update, so every pad's
                // GamePadPortIndex has to be below 4.
                return 4;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string ConsoleIPAddress
        {
            // Read only when Start connects, so a change while running applies after the next Stop
            // and Start.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public int ConsolePort
        {
            get
            {
                return _consolePort;
            }
            set
            {
                SetRemoteConsolePort(value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int UpdateFrequency
        {
            // Number of passes per second. Update sleeps 1000 / UpdateFrequency ms between passes,
            // so the value has to be above zero.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool AllowHostGamePad
        {
            get
            {
                return _allowHostGamePad;
            }
            set
            {
                SetAllowHostGamePad(value);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool AllowGamePadsWithoutFocus
        {
            get
            {
                return _allowGamePadsWithoutFocus;
            }
            set
            {
                // Read by the update task on each pass, so a change takes effect from the next
                // pass.
                _allowGamePadsWithoutFocus = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool HasFocus
        {
            // Consulted only when AllowGamePadsWithoutFocus is false; in that case pad input is
            // ignored while this is false.
            get; set;
        }

        /// <summary>
        /// 
        /// </summary>
        public bool AutoDetectGamePadInput
        {
            // When true, pads whose IsEnabled is false still supply input.
            get; set;
        }
        #endregion // Public Members

        #region Constructor(s)
        /// <summary>
        /// 
        /// </summary>
        public GamePadManager(RemoteGamePadMode remoteType, ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            _log = log;
            // Set directly rather than through SetRemoteGamePadMode because nothing is running yet
            // that would need a restart.
            _remoteMode = remoteType;

            _remoteModes = new Dictionary<RemoteGamePadMode, string>();
            // Only RemoteXInput gets a display name; Custom has no entry.
            _remoteModes.Add(RemoteGamePadMode.LORVIVIO_RemoteXInput, "LORVIVIO RemoteXInput");
            _consoleRemoteXInput = new ConsoleRemoteXInput(log);

            _consolePort = DefaultConsoleRemoteXInputPort;
            _allowGamePadsWithoutFocus = true;
            AutoDetectGamePadInput = true;
            // Pad.Initialise runs before any SceGamePad is created; Dispose calls Pad.Shutdown
            // last.
            LORVIVIO.Interop.SCE.Pad.Initialise();

            _gamePads = new List<IGamePad>();
            // SCE pads are listed before XInput pads, so in Update an SCE pad wins when both give
            // input on the same port index.
            _gamePads.AddRange(SceGamePad.GetGamePads());
            _gamePads.AddRange(XboxGamePad.GetGamePads());

            _availableGamePads = new ObservableCollection<IGamePad>();
            // One pass runs at once so that connected pads are found before the first timer tick.
            // Its list changes are posted to the UI thread, not applied here.
            UpdateAvailableGamePads();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so connection checks can
            // overlap the update task. For that reason both lock each pad.
            _availableGamePadsTimer = new System.Timers.Timer(5000);
            _availableGamePadsTimer.Elapsed += new ElapsedEventHandler(UpdateAvailableGamePadsTimerElapsed);
            _availableGamePadsTimer.Start();

            // At 60 the loop sleeps 1000 / 60 = 16 ms per pass, since the division is integer
            // division.
            UpdateFrequency = 60;
        }
        #endregion // Constructor(s)

        #region Public Functions
        /// <summary>
        /// 
        /// </summary>
        public void SetAllowHostGamePad(bool allow)
        {
            // Equal values return early, so a second call with true never starts a second update
            // task.
            if (allow == _allowHostGamePad)
            {
                return;
            }
            _allowHostGamePad = allow;

            if (allow)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetRemoteGamePadMode(RemoteGamePadMode mode)
        {
            if (_remoteMode == mode)
                return;

            // The running session is stopped under the old mode, so Stop calls the matching OnStop
            // or Disconnect.
            if (AllowHostGamePad)
            {
                Stop();
            }

            _remoteMode = mode;

            if (AllowHostGamePad)
            {
                Start();
            } 
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetRemoteConsolePort(int port)
        {
            // Outside RemoteXInput mode the port is not in use, so it is stored without a restart.
            if (_remoteMode != RemoteGamePadMode.LORVIVIO_RemoteXInput)
            {
                _consolePort = port;
                return;
            }

            if (AllowHostGamePad)
            {
                Stop();
            }

            _consolePort = port;

            if (AllowHostGamePad)
            {
                Start();
            } 
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void Start()
        {
            // Does nothing until hosting is allowed; SetAllowHostGamePad sets the flag before it
            // calls here.
            if (!AllowHostGamePad)
                return;

            if (_remoteMode == RemoteGamePadMode.Custom)
            {
                OnStart();
            }
            else
            {
                // If Connect fails, the link stays closed. The loop still runs, and
                // UpdateConsoleGamepad returns false on every pass.
                _consoleRemoteXInput.Connect(ConsoleIPAddress, ConsolePort);
            }

            // Each start gets a new token, so a token cancelled by an earlier Stop does not end
            // this loop at once.
            _gamePadsUpdateCancelToken = new CancellationTokenSource();
            _gamePadsUpdateTask = Task.Run(() => Update());
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void Stop()
        {
            // The null checks cover a Stop that runs before any Start. Wait blocks until the loop
            // has seen the cancellation.
            _gamePadsUpdateCancelToken?.Cancel();
            _gamePadsUpdateTask?.Wait();

            if (_remoteMode == RemoteGamePadMode.Custom)
            {
                OnStop();
            }
            else
            {
                _consoleRemoteXInput.Disconnect();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual void Dispose()
        {
            // A running session is stopped first, so the update loop ends and the remote
            // connection closes; pads are disconnected before the SCE library shuts down.
            SetAllowHostGamePad(false);
            foreach (IGamePad gamePad in _gamePads)
            {
                gamePad.Disconnect();
            }

            _availableGamePadsTimer?.Stop();
            LORVIVIO.Interop.SCE.Pad.Shutdown();
        }
        #endregion // Public Functions

        #region Private Functions
        /// <summary>
        /// 
        /// </summary>
        private void Update()
        {
            // One slot per port index 0 to 3. The array lives across passes so that the previous
            // pass's layouts can be checked.
            IGamePadLayout[] gamePadLayouts = new IGamePadLayout[MaxConsoleGamePadIndex];

            while (true)
            {
                if (_gamePadsUpdateCancelToken.IsCancellationRequested)
                {
                    break;
                }

                uint availableLayouts = 0;
                uint dirtyLayouts = 0;

                // Ports that had pending input on the last pass are kept as bits; for example,
                // ports 0 and 2 give 0b101 = 5. Then every slot is cleared for this pass.
                for (int i = 0; i < gamePadLayouts.Length; ++i)
                {
                    if (gamePadLayouts[i] != null && gamePadLayouts[i].HasPendingInputThisUpdate)
                    {
                        dirtyLayouts |= (1U << i);
                    }
                    gamePadLayouts[i] = null;
                }

                // The first pad in _gamePads that gives input for a port claims it, and later pads
                // on that port are skipped for this pass.
                foreach (IGamePad gamePad in _gamePads)
                {
                    // Locks the pad against UpdateAvailableGamePads on the timer thread, which may
                    // connect or disconnect it at the same time.
                    lock (gamePad)
                    {
                        if (gamePadLayouts[gamePad.GamePadPortIndex] != null)
                        {
                            continue;
                        }

                        // Each pad gets a new layout. Update fills it only when the pad has input,
                        // and otherwise returns false so the slot stays open for another pad.
                        IGamePadLayout layout = GetGamePadLayout();

                        if (!gamePad.Update(layout))
                        {
                            continue;
                        }

                        // Update has already run, so SetHasInput was called even for pads that are
                        // filtered out here.
                        if (!gamePad.IsEnabled && !AutoDetectGamePadInput)
                        {
                            continue;
                        }

                        if (!AllowGamePadsWithoutFocus && !HasFocus)
                        {
                            continue;
                        }

                        gamePadLayouts[gamePad.GamePadPortIndex] = layout;

                        // Only layouts whose input changed count toward availableLayouts.
                        // Unchanged ones still take their slot but are not counted.
                        if (layout.HasInputChangedThisUpdate)
                        {
                            availableLayouts++;
                        }
                    }
                }

                // A port that had pending input last pass and none now gets a blank layout marked
                // as changed, so one more update goes out after its input stops. For example,
                // dirty bit 1 set with slot 1 empty puts a layout there and raises
                // availableLayouts by one. The blank layout reports no pending input, so the next
                // pass does not repeat this.
                for (int i = 0; i < gamePadLayouts.Length; ++i)
                {
                    if (gamePadLayouts[i] == null && (dirtyLayouts & (1 << i)) != 0)
                    {
                        IGamePadLayout layout = GetGamePadLayout();
                        layout.HasInputChangedThisUpdate = true;
                        gamePadLayouts[i] = layout;
                        availableLayouts++;
                    }
                }

                // Custom mode hands the whole array, null slots included, to the subclass.
                if (_remoteMode == RemoteGamePadMode.Custom)
                {
                    OnUpdateConsole(gamePadLayouts, availableLayouts);
                }
                else
                {
                    UpdateConsoleViaRemoteXInput(gamePadLayouts, availableLayouts);
                }

                // Cancellation is checked only at the top of the loop, so Stop also waits out this
                // sleep.
                System.Threading.Thread.Sleep(1000 / UpdateFrequency);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdateAvailableGamePads()
        {
            // Runs once on the constructor's thread and then on timer threads. It changes the
            // observable collection only through the UI dispatcher.
            foreach (IGamePad gamePad in _gamePads)
            {
                bool isGamePadConnected = false;
                bool connectionChanged = false;

                lock (gamePad)
                {
                    // Connection is read under the pad's lock and membership under the list's,
                    // which the UI thread below also takes to change the collection.
                    bool found;
                    lock (_availableGamePads)
                    {
                        found = _availableGamePads.Contains(gamePad);
                    }
                    isGamePadConnected = gamePad.IsConnected;

                    if (!isGamePadConnected)
                    {
                        // A pad that is not connected gets one Connect attempt per pass. If it is
                        // still not connected, Disconnect is called before the next pass tries
                        // again.
                        isGamePadConnected = gamePad.Connect() && gamePad.IsConnected;
                        if (!isGamePadConnected)
                        {
                            gamePad.Disconnect();
                        }
                    }

                    // A change means the list and the device disagree; for example, a pad is
                    // listed but has been unplugged.
                    connectionChanged = (found != isGamePadConnected);
                }

                if (connectionChanged)
                {
                    // gamePad and isGamePadConnected are new variables on each iteration, so each
                    // posted lambda keeps its own pad and result.
                    DispatcherHelper.BeginInvokeOnUI(() =>
                    {
                        lock (_availableGamePads)
                        {
                            if (isGamePadConnected)
                            {
                                // Contains prevents a double entry when two posts for the same pad
                                // are queued before either runs.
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
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdateConsoleViaRemoteXInput(IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
            for (int i = 0; i < gamePadLayouts.Length; ++i)
            {
                // Only changed layouts are sent. Null slots and unchanged layouts produce no
                // packet, and availableLayouts is not read here.
                if (gamePadLayouts[i] != null && gamePadLayouts[i].HasInputChangedThisUpdate)
                {
                    _consoleRemoteXInput.UpdateConsoleGamepad(gamePadLayouts[i]);
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        private void UpdateAvailableGamePadsTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Runs every 5 seconds while the timer is running.
            UpdateAvailableGamePads();
        }
        #endregion // Private Functions
    } // GamePadManager
} // LORVIVIO.Editor.Controls.GamePads
