using Mpv.NET.API;
using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop;
using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore
{
    /// <summary>
    /// Provides a mpv media player embedded within a wpf window 
    /// </summary>
    public class RsMediaPlayerCore : IDisposable
    {
        #region Fields
        /// <summary>
        /// Keeps track of if this instance of <see cref="RsMediaPlayerCore"/> has been disposed
        /// </summary>
        protected bool _disposed;

        /// <summary>
        /// Exposes the iniialised mpv instance
        /// </summary>
        protected Mpv.NET.API.Mpv _mpv;

        /// <summary>
        /// Stores the interop helper class for the supported mpv functions
        /// </summary>
        protected RsInteropHelper _functions;

        /// <summary> 
        /// Keeps track of the current player state
        /// </summary>
        protected RsPlayerState _state;

        /// <summary>
        /// Stores the Rendering object if one is intialised for this instance of <see cref="RsMediaPlayerCore"/>
        /// </summary>
        protected RsMediaPlayerOpenGlRenderer _renderer;

        /// <summary>
        /// The handle to the render target if not using OpenGL
        /// </summary>
        protected IntPtr _windowHandle;

        /// <summary>
        /// The <see cref="Dispatcher"/> that supports cross threaded calls back to UI
        /// </summary>
        protected Dispatcher _dispatcher;

        /// <summary>
        /// Completed by mpv notifications for the command now running; QueueWaiter replaces it for
        /// each command.
        /// </summary>
        protected TaskCompletionSource<object> _currentTask;
        /// <summary>
        /// Kind of completion _currentTask waits for, None when idle. SetTaskComplete completes
        /// only a matching type.
        /// </summary>
        protected TaskType _currentTaskType;
        /// <summary>
        /// Last type that completed; StepInternal checks it for StepBack.
        /// </summary>
        protected TaskType _lastTaskType;
        /// <summary>
        /// The most recently enqueued command; each new command waits on it.
        /// </summary>
        protected Task _taskTail;
        /// <summary>
        /// Last published track info. TrackInfoChanged fires only when Equals reports a difference.
        /// </summary>
        protected RsPlayerTrackInfo _trackInfo;
        /// <summary>
        /// Set at the start of Dispose.
        /// </summary>
        protected bool _isTerminating;
        #endregion // Fields

        #region Events
        /// <summary>
        /// Event fired if the player interop detects an error
        /// </summary>
        public event EventHandler MediaError;

        /// <summary>
        /// Event fired if the player interop detects an end of file
        /// </summary>
        public event EventHandler<RsMediaPlayerCorePlayerStateArgs> EndOfFile;

        /// <summary>
        /// Event fired if the player interop detects a state change
        /// </summary>
        public event EventHandler<RsMediaPlayerCorePlayerStateArgs> StateChanged;

        /// <summary>
        /// Event fired if the player interop detects a track information change
        /// </summary>
        public event EventHandler<RsMediaPlayerTrackInfoArgs> TrackInfoChanged;
        #endregion // Events

        #region Events (Player Events)
        /// <summary>
        /// Event fired if the player interop detects a new media has been loaded
        /// </summary>
        public event EventHandler<RsMediaPlayerCorePlayerStateArgs> OnMediaLoaded;

        /// <summary>
        /// Event fired if the player interop detects a new log event
        /// </summary>
        public event EventHandler<IRsMediaPlayerLogEvent> LogEvent;
        #endregion // Events (Player Events)

        #region Properties
        /// <summary>
        /// Exposes the mpv player native api methods
        /// </summary>
        public RsInteropHelper RsFunctions
        {
            get { return _functions; }
        }

        /// <summary>
        /// Exposes the OpenGL renderer initialised with this instance of <see cref="RsMediaPlayerCore"/>
        /// </summary>
        public RsMediaPlayerOpenGlRenderer Renderer
        {
            get { return _renderer; }
        }
        #endregion // Properties

        #region Constants (COMMAND Strings)
        protected readonly string CMD_APPLY_PROFILE = "apply-profile";
        protected readonly string CMD_APPLY_PROFILE__LOW_LATENCY = "low-latency";
        protected readonly string CMD_FRAME_STEP = "frame-step";
        protected readonly string CMD_FRAME_STEP_BACK = "frame-back-step";
        protected readonly string CMD_LOAD_FILE = "loadfile";
        protected readonly string CMD_SCREENSHOT_RAW = "screenshot-raw";
        protected readonly string CMD_SCREENSHOT_RAW__VIDEO = "video";
        protected readonly string CMD_SEEK = "seek";
        protected readonly string CMD_SEEK__ABSOLUTE = "absolute";
        protected readonly string CMD_SEEK__ABSOLUTE_PERCENT = "absolute-percent";
        protected readonly string CMD_SEEK__EXACT = "exact";
        protected readonly string CMD_STOP = "stop";
        #endregion // Constants (COMMAND Strings)

        #region Constants (Property Strings)
        protected readonly string PROP_CACHE = "cache";
        protected readonly string PROP_DURATION = "duration";
        protected readonly string PROP_ESTIMATED_FRAME_COUNT = "estimated-frame-count";
        protected readonly string PROP_ESTIMATED_FRAME_NUMBER = "estimated-frame-number";
        protected readonly string PROP_EOF = "eof-reached";
        protected readonly string PROP_FPS = "fps";
        protected readonly string PROP_VIDEO_SYNC = "video-sync";
        protected readonly string PROP_VIDEO_SYNC__AUDIO = "audio";
        protected readonly string PROP_KEEP_OPEN = "keep-open";
        protected readonly string PROP_LOOP = "loop-file";
        protected readonly string PROP_MEDIA_TITLE = "media-title";
        protected readonly string PROP_PAUSE = "pause";
        protected readonly string PROP_PATH = "path";
        protected readonly string PROP_POSITION = "time-pos";
        protected readonly string PROP_SPEED = "speed";
        protected readonly string PROP_TRACK_AUDIO = "aid";
        protected readonly string PROP_TRACK_SUBTITLE = "sid";
        protected readonly string PROP_TRACK_VIDEO = "vid";
        protected readonly string PROP_TRACK_LIST = "track-list";
        protected readonly string PROP_UNTIMED = "untimed";
        protected readonly string PROP_WINDOW_HANDLE = "wid";
        protected readonly string PROP_VOLUME = "volume";
        protected readonly string PROP_WIDTH = "width";
        protected readonly string PROP_HEIGHT = "height";
        #endregion // Constants (Property Strings)

        #region Private Methods
        /// <summary>
        /// Helper method to convert the supplied <see cref="bool"/> into an mpv friendly <see cref="string"/>
        /// </summary>
        /// <param name="val">The <see cref="bool"/> to convert</param>
        /// <returns></returns>
        protected static string BoolToMpv(bool val)
        {
            return val ? "yes" : "no";
        }

        /// <summary>
        /// Helper method to convert the supplied mpv <see cref="string"/> into a <see cref="bool"/> value
        /// </summary>
        /// <param name="val">The <see cref="string"/> to convert</param>
        /// <returns></returns>
        protected static bool MpvToBool(string val)
        {
            // Anything other than yes, inf (how mpv reads back an endless loop-file) or no,
            // including null, throws ArgumentException.
            if (val == "yes" || val == "inf")
                return true;

            if (val == "no")
                return false;

            throw new ArgumentException(val + " is not a valid mpv conversion to bool");
        }
        #endregion // Private Methods

        #region Constructor
        /// <summary>
        /// Initialised an instance of <see cref="RsMediaPlayerCore"/> and obtains a lock on the supplied
        /// window handle to keep open as the renderer
        /// </summary>
        /// <param name="windowHandle">The handle that mpv will use to render too</param>
        /// <param name="dispatcher">The <see cref="Dispatcher"/> used to make cross threaded calls back to UI</param>
        /// <param name="libPath">The path to the mpv library</param>
        protected RsMediaPlayerCore(IntPtr windowHandle, Dispatcher dispatcher, string libPath)
        {
            _disposed = false;
            _isTerminating = false;

            _dispatcher = dispatcher;
            _windowHandle = windowHandle;

            // mpv and its handlers must exist before InitState. InitState reads properties from
            // mpv and queues a pause that completes through the PropertyChange handler.
            InitMpv(libPath);
            InitState();
            // Nothing is loaded yet, so this builds empty track lists.
            QueryTrackInfo();
        }

        /// <summary>
        /// Initialised an instance of <see cref="RsMediaPlayerCore"/> and prepares the intial
        /// OpenGL renderer
        /// </summary>
        /// <param name="renderTarget">The <see cref="Image"/> control to use as the display</param>
        /// <param name="dispatcher">The <see cref="Dispatcher"/> used to make cross threaded calls back to UI</param>
        public RsMediaPlayerCore(Image renderTarget, Dispatcher dispatcher)
            : this(IntPtr.Zero, dispatcher, FindLib())
        {
            // Runs after the base constructor, so the initial pause is already queued. With
            // IntPtr.Zero no wid is set, and this renderer draws instead.
            InitOpenGlRenderer(renderTarget);
        }

        /// <summary>
        /// Initialised an instance of <see cref="RsMediaPlayerCore"/> and obtains a lock on the supplied
        /// window handle to keep open as the renderer
        /// </summary>
        /// <param name="windowHandle">The handle that mpv will use to render too</param>
        /// <param name="dispatcher">The <see cref="Dispatcher"/> used to make cross threaded calls back to UI</param>
        public RsMediaPlayerCore(IntPtr windowHandle, Dispatcher dispatcher)
            : this(windowHandle, dispatcher, FindLib())
        {
        }
        #endregion // Constructor

        #region Public Methods
        public RsPlayerState GetState()
        {
            return _state;
        }

        /// <summary>
        /// Setter to override the log level of the mpv instance
        /// </summary>
        /// <param name="logLevel">The new <see cref="MpvLogLevel"/> to switch mpv too</param>
        public void SetMpvLogLevel(MpvLogLevel logLevel)
        {
            _mpv.RequestLogMessages(logLevel);
        }

        /// <summary>
        /// Disables x264 frame skipping, results in significant lower playback latency
        /// </summary>
        public void SetLowLatencyMode()
        {
            _mpv.Command(CMD_APPLY_PROFILE, CMD_APPLY_PROFILE__LOW_LATENCY);
        }

        /// <summary>
        /// Specifically set video syncing to audio
        /// </summary>
        public void SetVideoSyncByAudio()
        {
            _mpv.SetPropertyString(PROP_VIDEO_SYNC, PROP_VIDEO_SYNC__AUDIO);
        }

        /// <summary>
        /// Forces a specific fps for the playback of this media instance
        /// </summary>
        /// <param name="fps">The fps to force</param>
        public void SetFPS(double fps)
        {
            _mpv.SetPropertyDouble(PROP_FPS, fps);
        }

        /// <summary>
        /// Setter for untimed mode
        /// </summary>
        /// <param name="untimed">True if untimed mode should be used</param>
        public void SetUntimedMode(bool untimed)
        {
            _mpv.SetPropertyString(PROP_UNTIMED, BoolToMpv(untimed));
        }

        /// <summary>
        /// Setter for the audio track
        /// </summary>
        /// <param name="enabled">True if the audio track should be enabled</param>
        public void SetAudioTrackEnabled(bool enabled)
        {
            _mpv.SetPropertyString(PROP_TRACK_AUDIO, enabled ? "auto" : BoolToMpv(false));
        }

        /// <summary>
        /// Setter for cache mode
        /// </summary>
        /// <param name="enabled">True if the cache should be used</param>
        public void SetCache(bool enabled)
        {
            _mpv.SetPropertyString(PROP_CACHE, BoolToMpv(enabled));
        }

        public Task SelectTrackAsync(RsPlayerTrackEntry track)
        {
            return Enqueue(SelectTrackInternal(_taskTail, track));
        }

        public Task LoadAsync(string path)
        {
            return Enqueue(LoadInternal(_taskTail, path));
        }

        public Task UnloadAsync()
        {
            return Enqueue(UnloadInternal(_taskTail));
        }

        public Task PauseAsync()
        {
            return Enqueue(PauseInternal(_taskTail));
        }

        public Task ResumeAsync()
        {
            return Enqueue(ResumeInternal(_taskTail));
        }

        public Task StepAsync(bool awaitComplete)
        {
            return Enqueue(StepInternal(_taskTail, awaitComplete));
        }

        public Task StepBackAsync(bool awaitComplete)
        {
            return Enqueue(StepBackInternal(_taskTail, awaitComplete));
        }

        public Task SeekAsync(TimeSpan time, bool awaitComplete, bool forcePause)
        {
            return Enqueue(SeekInternal(_taskTail, time, awaitComplete, forcePause));
        }

        public Task SeekFrameAsync(int frame, bool awaitComplete, bool forcePause)
        {
            return Enqueue(SeekFrameInternal(_taskTail, frame, awaitComplete, forcePause));
        }

        public Task SetLoopAsync(bool loop)
        {
            return Enqueue(SetLoopInternal(_taskTail, loop));
        }

        public Task SetVolumeAsync(int volume)
        {
            return Enqueue(SetVolumeInternal(_taskTail, volume));
        }

        public Task SetSpeedAsync(double speed)
        {
            return Enqueue(SetSpeedInternal(_taskTail, speed));
        }

        public Task ScreenShotAsync(EventHandler<RsMediaPlayerScreenShotArgs> handler, bool useHandlerTask)
        {
            return Enqueue(ScreenShotInternal(_taskTail, handler, useHandlerTask));
        }

        /// <summary>
        /// Determines the position of the media at the time of this call
        /// </summary>
        /// <returns>The <see cref="TimeSpan"/> that represents the media position</returns>
        public TimeSpan QueryPosition()
        {
            return TimeSpan.FromSeconds(_mpv.GetPropertyDouble(PROP_POSITION));
        }

        /// <summary>
        /// Implements the <see cref="IDisposable"/> interface
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// Helper function that ensures the correct mpv library is loaded
        /// </summary>
        /// <returns>The path to the mpv library to use</returns>
        protected static string FindLib()
        {
            // Searches the entry assembly's folder and all its subfolders. There must be exactly
            // one file matching *mpv*.dll other than Mpv.NET.dll. None, or several, throws, so any
            // extra library with mpv in its name stops construction. In an AppDomain with no entry
            // assembly (a test runner's) the program's folder is the domain's base folder.
            string dir = Assembly.GetEntryAssembly() != null ? Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) : AppDomain.CurrentDomain.BaseDirectory;

            var MpvInteropLibs = Directory.EnumerateFiles(dir, "*mpv*.dll", SearchOption.AllDirectories)
                            .Where(file => new FileInfo(file).Name != "Mpv.NET.dll").ToArray();

            if (MpvInteropLibs.Count() != 1)
            {
                throw new ApplicationException("Could not locate a single valid mpv dll in the application directory(" + dir + ")");
            }

            return MpvInteropLibs[0];
        }

        /// <summary>
        /// Stops playback and releases the mpv instance and its handlers
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            // Set first, so property and file-loaded callbacks already queued on the dispatcher
            // return without using mpv, which is null afterwards.
            _isTerminating = true;
            _mpv.Command(CMD_STOP);
            // Each observer is removed with the same TaskType number it was registered with in
            // InitEventHandlers.
            _mpv.UnobserveProperty((ulong)TaskType.Height);
            _mpv.UnobserveProperty((ulong)TaskType.Width);
            _mpv.UnobserveProperty((ulong)TaskType.Speed);
            _mpv.UnobserveProperty((ulong)TaskType.Volume);
            _mpv.UnobserveProperty((ulong)TaskType.Position);
            _mpv.UnobserveProperty((ulong)TaskType.Duration);
            _mpv.UnobserveProperty((ulong)TaskType.Pause);
            _mpv.UnobserveProperty((ulong)TaskType.EndOfFile);
            _mpv.UnobserveProperty((ulong)TaskType.Loop);

            _mpv.EndFile -= _mpv_EndFile;
            _mpv.FileLoaded -= _mpv_FileLoaded;
            _mpv.PropertyChange -= _mpv_PropertyChange;
            _mpv.PlaybackRestart -= _mpv_PlaybackRestart;
            _mpv.LogMessage -= _mpv_LogMessage;

            // The renderer was initialised with _mpv, so it is disposed before mpv.
            _renderer?.Dispose();
            _renderer = null;

            if (_windowHandle != IntPtr.Zero)
            {
                _mpv.SetPropertyLong(PROP_WINDOW_HANDLE, _windowHandle.ToInt64());
                _windowHandle = IntPtr.Zero;
            }

            // mpv is disposed on a pool thread while this thread blocks. When called on the UI
            // thread, callbacks dispatched there wait until Dispose returns.
            Task.Run(() => { _mpv.Dispose(); }).Wait();
            _mpv = null;

            // The interop helper outlives the mpv instance that uses it.
            _functions.Dispose();
            _functions = null;

            _disposed = true;
        }

        /// <summary>
        /// Formal init handlers for the player
        /// </summary>
        protected void InitMpv(string libPath)
        {
            SetMpvInternal(libPath);

            // wid is set only when rendering into a native window; the OpenGL path passes
            // IntPtr.Zero.
            if (_windowHandle != IntPtr.Zero)
            {
                _mpv.SetPropertyLong(PROP_WINDOW_HANDLE, _windowHandle.ToInt64());
            }

            InitEventHandlers();
        }

        /// <summary>
        /// Formal method that governs the initializes the OpenGL renderer and hooks up the necessary
        /// event handlers.
        /// </summary>
        protected void InitOpenGlRenderer(Image renderTarget)
        {
            _renderer = new RsMediaPlayerOpenGlRenderer(_functions);
            _renderer.Initialize(_mpv, _dispatcher, renderTarget);
        }

        /// <summary>
        /// Internal method that hooks in the local mpv instance
        /// </summary>
        /// <param name="libPath">The path to the mpv library</param>
        protected void SetMpvInternal(string libPath)
        {
            _functions = new RsInteropHelper(libPath);
            _mpv = new Mpv.NET.API.Mpv(_functions.MpvInterop);

            // The replacement loop gets the existing callback, so Mpv.NET still raises its events.
            // Exceptions inside the loop are reported through LogEvent.
            RsMediaPlayerEventLoop newEventLoop = new RsMediaPlayerEventLoop(_mpv.EventLoop.Callback, _functions.MpvInterop, _mpv.Handle);
            newEventLoop.EventLoopExceptionOccured += NewEventLoop_EventLoopExceptionOccured;
            _mpv.EventLoop = newEventLoop;
        }

        /// <summary>
        /// Initialises the event handlers that the mpv instance uses
        /// </summary>
        protected void InitEventHandlers()
        {
            _mpv.LogMessage += _mpv_LogMessage;
            _mpv.PlaybackRestart += _mpv_PlaybackRestart;
            _mpv.PropertyChange += _mpv_PropertyChange;
            _mpv.FileLoaded += _mpv_FileLoaded;
            _mpv.EndFile += _mpv_EndFile;

            _mpv.ObserveProperty(PROP_LOOP, MpvFormat.String, (ulong)TaskType.Loop);
            _mpv.ObserveProperty(PROP_EOF, MpvFormat.String, (ulong)TaskType.EndOfFile);
            _mpv.ObserveProperty(PROP_PAUSE, MpvFormat.String, (ulong)TaskType.Pause);
            _mpv.ObserveProperty(PROP_DURATION, MpvFormat.Double, (ulong)TaskType.Duration);
            _mpv.ObserveProperty(PROP_POSITION, MpvFormat.Double, (ulong)TaskType.Position);
            _mpv.ObserveProperty(PROP_VOLUME, MpvFormat.Double, (ulong)TaskType.Volume);
            _mpv.ObserveProperty(PROP_SPEED, MpvFormat.Double, (ulong)TaskType.Speed);
            _mpv.ObserveProperty(PROP_WIDTH, MpvFormat.Int64, (ulong)TaskType.Width);
            _mpv.ObserveProperty(PROP_HEIGHT, MpvFormat.Int64, (ulong)TaskType.Height);
        }

        /// <summary>
        /// Initialises the player state to a default value
        /// </summary>
        protected void InitState()
        {
            // Starts with a completed source and type None, so no notification can complete
            // anything before the first command.
            _currentTask = new TaskCompletionSource<object>();
            _currentTask.SetResult(null);
            _currentTaskType = TaskType.None;
            _lastTaskType = TaskType.None;

            _taskTail = Task.CompletedTask;
            _state._isLoaded = false;
            // _isPlaying starts true, so the PauseAsync below really sets pause instead of
            // completing at once. The observed change then sets _isPlaying to false.
            _state._isPlaying = true;
            _state._isEof = false;
            _state._position = TimeSpan.Zero;
            _state._duration = TimeSpan.Zero;
            _state._mediaTitle = null;
            _state._isSeeking = false;
            _state._speed = _mpv.GetPropertyDouble(PROP_SPEED);
            _state._loop = MpvToBool(_mpv.GetPropertyString(PROP_LOOP));
            _state._volume = (int)_mpv.GetPropertyDouble(PROP_VOLUME);

            _taskTail = PauseAsync();
            // keep-open keeps the file loaded at its end, so eof-reached can be observed and
            // playback resumed from the start.
            _mpv.SetPropertyString(PROP_KEEP_OPEN, BoolToMpv(true));
        }

        /// <summary>
        /// Event handler for log events from the player interop, cross thread dispatching event back to the UI thread
        /// and fires a new <see cref="RsMediaPlayerLogMpv"/> event with the entry
        /// </summary>
        /// <param name="sender">The originator of the event</param>
        /// <param name="e">The event data containing the log information</param>
        protected void _mpv_LogMessage(object sender, MpvLogMessageEventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                LogEvent?.Invoke(this, new RsMediaPlayerLogMpv(e.Message));
            });
        }

        /// <summary>
        /// Event handler for log events from the player interop, cross thread dispatching event back to the UI thread
        /// and fires a new <see cref="RsMediaPlayerLogException"/> event with the entry
        /// </summary>
        /// <param name="sender">The originator of the event</param>
        /// <param name="e">The event data containing the exception information</param>
        protected void NewEventLoop_EventLoopExceptionOccured(object sender, Exception e)
        {
            CheckBeginInvoke(() =>
            {
                LogEvent?.Invoke(this, new RsMediaPlayerLogException(e));
            });
        }

        /// <summary>
        /// Waits for the queued task and then starts a new current task of the given type
        /// </summary>
        /// <param name="taskType">The type of the new current task</param>
        /// <param name="queue">The task to wait for</param>
        protected async Task<Task> QueueWaiter(TaskType taskType, Task queue)
        {
            try
            {
                await queue;
            }
            catch (Exception)
            {
                // A command that failed has already handed its exception to its own caller; the
                // commands queued after it still run.
            }

            // A fresh completion source is made only after the previous command has finished, so
            // notifications that arrive earlier cannot complete this command. The inner task is
            // returned rather than awaited, so the caller can send its mpv command before it
            // waits.
            _currentTask = new TaskCompletionSource<object>();
            _currentTaskType = taskType;

            return _currentTask.Task;
        }

        /// <summary>
        /// Helper method to make sure expected tasks can complete
        /// </summary>
        protected bool CanCompleteTask(TaskType taskType)
        {
            // Late or repeated notifications are ignored. A pause change while a Seek is pending,
            // or a second change after the task has completed, completes nothing.
            return _currentTaskType == taskType && !_currentTask.Task.IsCompleted;
        }

        /// <summary>
        /// Helper method to make sure task is completed only when expected
        /// </summary>
        /// <param name="taskType">Task to complete</param>
        /// <param name="updateState">Send player state updates</param>
        protected void SetTaskComplete(TaskType taskType, bool updateState = true)
        {
            if (CanCompleteTask(taskType))
            {
                _lastTaskType = _currentTaskType;
                _currentTaskType = TaskType.None;
                _currentTask.SetResult(null);
            }

            if (updateState)
            {
                StateChanged?.Invoke(this, new RsMediaPlayerCorePlayerStateArgs(_state));
            }
        }

        protected delegate Task PriorityTaskProvider();

        /// <summary>
        /// The kinds of queued player tasks, also used as the user data of observed properties
        /// </summary>
        protected enum TaskType
        {
            /// <summary>
            /// Members also serve as the reply user data for ObserveProperty, UnobserveProperty and
            /// the PropertyChange switch, through their numeric value (Duration is 0, Height is
            /// 17). Reordering or inserting members changes these numbers. That stays consistent
            /// only because all three places use the same cast. Pause is shared by pause and
            /// resume.
            /// </summary>
            Duration,
            EndOfFile,
            Load,
            Loop,
            None,
            Pause,
            Position,
            QueryState,
            ScreenShot,
            Seek,
            Speed,
            Step,
            StepBack,
            Unload,
            Volume,
            Track,
            Width,
            Height,
        }

        /// <summary>
        /// Runs another internal command inside the one that holds the queue. The nested command
        /// gets Task.CompletedTask, because waiting on the queue tail would mean waiting on the
        /// outer command, which never finishes. QueueWaiter in the nested command replaces the
        /// current task and type, so both are restored afterwards. Without that, the outer
        /// command's completion callback would find a different type, and its task would never
        /// complete.
        /// </summary>
        protected async Task RunPriorityTask(PriorityTaskProvider priorityTask)
        {
            TaskType currentType = _currentTaskType;
            TaskCompletionSource<object> currentTask = _currentTask;

            await priorityTask();

            _currentTask = currentTask;
            _currentTaskType = currentType;
        }

        protected Task Enqueue(Task task)
        {
            // Callers read _taskTail as the argument before this assignment runs. Each command
            // therefore waits for the one enqueued just before it, and commands run one at a time
            // in call order.
            _taskTail = task;
            return task;
        }

        protected async Task SelectTrackInternal(Task queue, RsPlayerTrackEntry track)
        {
            await QueueWaiter(TaskType.Track, queue);

            // With nothing loaded the track properties are not set. The track info is still
            // refreshed, and the task completes directly rather than through a notification.
            if (_state._isLoaded)
            {
                await Task.Run(() =>
                {
                    switch (track.Type)
                    {
                        case RsPlayerTrackEntryType.Video:
                            _mpv.SetPropertyString(PROP_TRACK_VIDEO, $"{track.Id}");
                            break;

                        case RsPlayerTrackEntryType.Audio:
                            _mpv.SetPropertyString(PROP_TRACK_AUDIO, $"{track.Id}");
                            break;

                        case RsPlayerTrackEntryType.Subtitle:
                            _mpv.SetPropertyString(PROP_TRACK_SUBTITLE, $"{track.Id}");
                            break;
                    }
                });
            }

            QueryTrackInfo();
            SetTaskComplete(TaskType.Track);
        }

        protected async Task LoadInternal(Task queue, string path)
        {
            Task task = await QueueWaiter(TaskType.Load, queue);

            // A path equal to the loaded one completes without reloading. After an unload
            // _mediaPath is null, so a null path also ends here.
            if (string.Equals(_state._mediaPath, path))
            {
                SetTaskComplete(TaskType.Load);
            }
            else if (path == null || path == String.Empty)
            {
                if (_state._isLoaded)
                {
                    await RunPriorityTask(() => UnloadInternal(Task.CompletedTask));
                }

                SetTaskComplete(TaskType.Load);
            }
            else
            {
                // mpv does not reset pause on loadfile, so the new file opens paused. The load
                // completes on FileLoaded, or in _mpv_EndFile when the reason is an error.
                await RunPriorityTask(() => PauseInternal(Task.CompletedTask));
                _mpv.Command(CMD_LOAD_FILE, path);
            }

            await task;
        }

        protected async Task UnloadInternal(Task queue)
        {
            Task currentTask = await QueueWaiter(TaskType.Unload, queue);

            // Completed by _mpv_EndFile once the stop ends the file. With nothing loaded no such
            // event comes, so the task completes here.
            if (_state._isLoaded)
            {
                _mpv.Command(CMD_STOP);
            }
            else
            {
                SetTaskComplete(TaskType.Unload);
            }

            await currentTask;
        }

        protected async Task PauseInternal(Task queue)
        {
            Task currentTask = await QueueWaiter(TaskType.Pause, queue);

            // mpv reports an observed property only when its value changes. Setting pause on a
            // player that is already paused would leave the task waiting, so it is completed
            // directly instead.
            if (_state._isPlaying)
                _mpv.SetPropertyString(PROP_PAUSE, BoolToMpv(true));
            else
                SetTaskComplete(TaskType.Pause);

            await currentTask;
        }

        protected async Task ResumeInternal(Task queue)
        {
            Task task = await QueueWaiter(TaskType.Pause, queue);

            if (!_state._isPlaying)
            {
                // With keep-open the player holds at the last frame. Resuming from there first
                // seeks to the start and waits for that seek. The player is already paused here,
                // so forcePause sends no extra pause.
                if (_state._isEof)
                {
                    await RunPriorityTask(() => SeekInternal(Task.CompletedTask, TimeSpan.Zero, true, true));
                }

                _mpv.SetPropertyString(PROP_PAUSE, BoolToMpv(false));
            }
            else
            {
                SetTaskComplete(TaskType.Pause);
            }

            await task;
        }

        protected async Task StepInternal(Task queue, bool awaitComplete)
        {
            Task currentTask = await QueueWaiter(TaskType.Step, queue);

            // At end of file there is no later frame, so the step is skipped and completes at
            // once.
            if (_state._isLoaded && !_state._isEof)
            {
                if (_state._isPlaying)
                {
                    await RunPriorityTask(() => PauseInternal(Task.CompletedTask));
                }

                // Work around a bug in mpv where sometimes audio doesn't play anymore
                // after a backstep.  Adding a delay in here resolves this.
                if (_lastTaskType == TaskType.StepBack)
                {
                    await Task.Delay(500);
                }

                // With awaitComplete, the position or end-of-file notification completes the task.
                _mpv.Command(CMD_FRAME_STEP);

                if (!awaitComplete)
                {
                    SetTaskComplete(TaskType.Step);
                }
            }
            else
            {
                SetTaskComplete(TaskType.Step);
            }

            await currentTask;
        }

        protected async Task StepBackInternal(Task queue, bool awaitComplete)
        {
            Task task = await QueueWaiter(TaskType.StepBack, queue);

            // A backward step needs a position past zero; at the start it completes without
            // stepping.
            if (_state._isLoaded && _state._position > TimeSpan.Zero)
            {
                if (_state._isPlaying)
                {
                    await RunPriorityTask(() => PauseInternal(Task.CompletedTask));
                }

                _mpv.Command(CMD_FRAME_STEP_BACK);

                if (!awaitComplete)
                {
                    SetTaskComplete(TaskType.StepBack);
                }
            }
            else
            {
                SetTaskComplete(TaskType.StepBack);
            }

            await task;
        }

        protected Task SeekInternal(Task queue, TimeSpan time, bool awaitComplete, bool forcePause)
        {
            // mpv reads a negative absolute time as counted from the end, so with a 60 s duration,
            // -10 s seeks to 50 s. Before any load the duration is zero and only TimeSpan.Zero
            // passes.
            Predicate<TimeSpan> validRangePred = t => t >= _state._duration.Negate() && t <= _state._duration;
            Action<TimeSpan> seekAction = t => _mpv.Command(CMD_SEEK, t.TotalSeconds.ToString(CultureInfo.InvariantCulture), CMD_SEEK__ABSOLUTE);
            return SeekHelper<TimeSpan>(queue, forcePause, awaitComplete, validRangePred, seekAction, time);
        }

        protected Task SeekFrameInternal(Task queue, int frame, bool awaitComplete, bool forcePause)
        {
            Predicate<int> validRangePred = f => f >= 0 && f <= _state._frameCount;
            // A frame becomes an exact percentage seek: frame 120 of 480 is 25 percent. If
            // FileLoaded could not read the frame count it is 0, and only frame 0 passes the range
            // check, which seeks to 0 percent.
            Action<int> seekAction = f => _mpv.Command(CMD_SEEK, (_state._frameCount == 0 ? 0d : frame * 100d / _state._frameCount).ToString(CultureInfo.InvariantCulture),
                                                                    CMD_SEEK__ABSOLUTE_PERCENT, CMD_SEEK__EXACT);
            return SeekHelper<int>(queue, forcePause, awaitComplete, validRangePred, seekAction, frame);
        }

        protected async Task SeekHelper<T>(Task queue, bool forcePause, bool awaitComplete, Predicate<T> validRangePred, Action<T> seekAction, T val)
        {
            Task currentTask = await QueueWaiter(TaskType.Seek, queue);

            if (!validRangePred(val))
            {
                // Completes the seek marker before throwing, so it is not left pending with no
                // seek sent.
                SetTaskComplete(TaskType.Seek);
                throw new ArgumentOutOfRangeException(nameof(val), val, "seek out of range");
            }

            if (_state._isLoaded)
            {
                if (forcePause && _state._isPlaying)
                {
                    await RunPriorityTask(() => PauseInternal(Task.CompletedTask));
                }

                // Cleared again in _mpv_PlaybackRestart.
                _state._isSeeking = true;
                seekAction(val);

                // Without awaitComplete the task completes as soon as the command is sent;
                // otherwise _mpv_PlaybackRestart completes it.
                if (!awaitComplete)
                {
                    SetTaskComplete(TaskType.Seek);
                }
            }
            else
            {
                SetTaskComplete(TaskType.Seek);
            }

            await currentTask;
        }

        protected async Task SetLoopInternal(Task queue, bool loop)
        {
            Task currentTask = await QueueWaiter(TaskType.Loop, queue);

            // An unchanged loop value gives no notification, so the task completes directly.
            if (_state._loop != loop)
            {
                _mpv.SetPropertyString(PROP_LOOP, BoolToMpv(loop));
            }
            else
            {
                SetTaskComplete(TaskType.Loop);
            }

            await currentTask;
        }

        protected async Task SetVolumeInternal(Task queue, int volume)
        {
            // Checked before waiting on the queue, so a bad value fails without waiting for
            // earlier commands.
            if (volume < 0 || volume > 100)
            {
                throw new ArgumentOutOfRangeException(nameof(volume), volume, "parameter must be between 0-100");
            }

            Task currentTask = await QueueWaiter(TaskType.Volume, queue);

            // An unchanged volume gives no notification, so the task completes directly. State
            // keeps the volume truncated to int.
            if (_state._volume != volume)
            {
                _mpv.SetPropertyDouble(PROP_VOLUME, volume);
            }
            else
            {
                SetTaskComplete(TaskType.Volume);
            }

            await currentTask;
        }

        protected async Task SetSpeedInternal(Task queue, double speed)
        {
            // Both bounds are inclusive.
            if (speed < 0.01 || speed > 100.0)
            {
                throw new ArgumentOutOfRangeException(nameof(speed), speed, "parameter must be between 0.01-100");
            }

            Task task = await QueueWaiter(TaskType.Speed, queue);

            if (_state._speed != speed)
            {
                _mpv.SetPropertyDouble(PROP_SPEED, speed);
            }

            //The speed can keep our process blocked forever, so we set the task complete now.
            SetTaskComplete(TaskType.Speed);
            await task;
        }

        protected async Task ScreenShotInternal(Task queue, EventHandler<RsMediaPlayerScreenShotArgs> handler, bool useTask)
        {
            Task currentTask = await QueueWaiter(TaskType.ScreenShot, queue);

            // With useTask the capture, and so the handler, runs on a pool thread.
            if (useTask)
            {
                await Task.Run(() => CaptureScreenShot(handler));
            }
            else
            {
                CaptureScreenShot(handler);
            }

            await currentTask;
        }

        /// <summary>
        /// Queries and updates the current track information from the mpv track list properties
        /// </summary>
        protected void QueryTrackInfo()
        {
            List<RsPlayerTrackEntry> videoTracks = new List<RsPlayerTrackEntry>();
            List<RsPlayerTrackEntry> audioTracks = new List<RsPlayerTrackEntry>();
            List<RsPlayerTrackEntry> subTitleTracks = new List<RsPlayerTrackEntry>();

            if (_state._isLoaded)
            {
                try
                {
                    // Reads each entry through track-list sub-properties. Tracks read before a
                    // failure are kept.
                    long trackCount = _mpv.GetPropertyLong($"{PROP_TRACK_LIST}/count");

                    for (long i = 0; i < trackCount; i++)
                    {
                        string type = _mpv.GetPropertyString($"{PROP_TRACK_LIST}/{i}/type");
                        long id = _mpv.GetPropertyLong($"{PROP_TRACK_LIST}/{i}/id");
                        bool isDefault = MpvToBool(_mpv.GetPropertyString($"{PROP_TRACK_LIST}/{i}/default"));
                        bool selected = MpvToBool(_mpv.GetPropertyString($"{PROP_TRACK_LIST}/{i}/selected"));

                        switch (type)
                        {
                            case "video":
                                videoTracks.Add(new RsPlayerTrackEntry(RsPlayerTrackEntryType.Video, id, isDefault, selected));
                                break;

                            case "audio":
                                audioTracks.Add(new RsPlayerTrackEntry(RsPlayerTrackEntryType.Audio, id, isDefault, selected));
                                break;

                            case "sub":
                                subTitleTracks.Add(new RsPlayerTrackEntry(RsPlayerTrackEntryType.Subtitle, id, isDefault, selected));
                                break;

                            // Other track types are left out.
                            default:
                                break;
                        }

                    }
                }
                catch (Exception e)
                {
                    LogEvent?.Invoke(this, new RsMediaPlayerLogException(e));
                }
            }

            RsPlayerTrackInfo newTrackInfo = new RsPlayerTrackInfo(videoTracks, audioTracks, subTitleTracks);
            if (!newTrackInfo.Equals(_trackInfo))
            {
                _trackInfo = newTrackInfo;
                TrackInfoChanged?.Invoke(this, new RsMediaPlayerTrackInfoArgs(_trackInfo));
            }
        }

        /// <summary>
        /// Logs the failure and returns false with TimeSpan.Zero when mpv cannot report time-pos,
        /// for example with nothing loaded.
        /// </summary>
        protected bool TryQueryPosition(out TimeSpan position)
        {
            try
            {
                position = QueryPosition();
                return true;
            }
            catch (Exception ex)
            {
                LogEvent?.Invoke(this, new RsMediaPlayerLogException(ex));
                position = TimeSpan.Zero;
                return false;
            }
        }

        /// <summary>
        /// The renderer branch of <see cref="CaptureScreenShot"/>, in a method of its own so that its WPF
        /// types are resolved only when a renderer is in use (Mono, which lacks WPF, runs the mpv path).
        /// </summary>
        protected void CaptureRendererScreenShot(EventHandler<RsMediaPlayerScreenShotArgs> handler)
        {
            if (TryQueryPosition(out TimeSpan position))
            {
                // The data is disposed when the handler returns, so a handler must copy any
                // pixels it keeps.
                using (var data = new RsPlayerRendererImageData(_renderer.LastRenderedSource, position))
                {
                    // The task completes before the handler runs. updateState false skips a
                    // StateChanged for a screenshot.
                    SetTaskComplete(TaskType.ScreenShot, false);
                    handler?.Invoke(this, new RsMediaPlayerScreenShotArgs(data));
                }
            }
            else
            {
                // Without a position there is no shot, and the queue goes on.
                SetTaskComplete(TaskType.ScreenShot, false);
            }
        }

        protected void CaptureScreenShot(EventHandler<RsMediaPlayerScreenShotArgs> handler)
        {
            // Attempt to use the direct render target for faster processing
            if (_renderer != null)
            {
                CaptureRendererScreenShot(handler);
            }
            // Otherwise we match the backward compatible, but much slower pixel data approach from libmpv
            else
            {
                using (NodeResult screenCmdResult = CommandNode(CMD_SCREENSHOT_RAW, CMD_SCREENSHOT_RAW__VIDEO))
                {
                    SetTaskComplete(TaskType.ScreenShot, false);

                    // Right now this does not make use of any alternative colour formats provided by mpv
                    var width = 0;
                    var height = 0;
                    var stride = 0;
                    RsMpvInterop.mpv_byte_array? imageData = null;

                    if (screenCmdResult.ReturnCode == MpvError.Success)
                    {
                        var list = screenCmdResult.DataNode.Value;
                        var keys = MarshalHelpers.PtrArrayToString(list.Keys, list.Num);

                        var results = MarshalHelpers.PtrArrayToStructure<RsMpvInterop.mpv_node>(list.NodeArray, list.Num)
                                                        .Select(x => new NodeResult(RsFunctions, x)).ToArray();

                        // keys and results are parallel arrays of list.Num entries, and keys not
                        // listed below are ignored.
                        for (var i = 0; i < list.Num; i++)
                        {
                            switch (keys[i])
                            {
                                case "w":
                                    width = (int)results[i].DataLong;
                                    break;

                                case "h":
                                    height = (int)results[i].DataLong;
                                    break;

                                case "stride":
                                    stride = (int)results[i].DataLong;
                                    break;

                                case "format":
                                    // The reported format is read and discarded; below, the pixels
                                    // are always treated as Format32bppRgb.
                                    _ = results[i].DataString;
                                    break;

                                case "data":
                                    imageData = results[i].DataByteArray;
                                    break;

                            }
                        }
                    }

                    // If the command failed, width, height and stride stay 0 and the pointer is
                    // IntPtr.Zero. The handler is still called whenever the position can be read.
                    // The pointer refers into the command's result node, which the using block
                    // disposes after the handler returns, so the handler should copy the pixels.
                    if (TryQueryPosition(out TimeSpan position))
                    {
                        IRsPlayerImageData data = new RsPlayerMpvImageData(position, imageData?.Data ?? IntPtr.Zero,
                            PixelFormat.Format32bppRgb, width, height, stride, (int)(imageData?.Size ?? 0));

                        handler?.Invoke(this, new RsMediaPlayerScreenShotArgs(data));
                    }
                }

            }
        }

        /// <summary>
        /// Event handler for playback restart, cross thread dispatching event back to
        /// the UI thread
        /// </summary>
        protected void _mpv_PlaybackRestart(object sender, EventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                _state._isSeeking = false;
                // Only Seek and StepBack finish on playback restart, since mpv carries out a
                // backward frame step as a seek. A forward Step finishes on the position change,
                // or at end of file.
                if (_currentTaskType == TaskType.Seek || _currentTaskType == TaskType.StepBack)
                {
                    SetTaskComplete(_currentTaskType);
                }
            });
        }

        /// <summary>
        /// Event handler for property change, cross thread dispatching event back to
        /// the UI thread
        /// </summary>
        protected void _mpv_PropertyChange(object sender, MpvPropertyChangeEventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                // Callbacks queued before Dispose may run after it; this check keeps them away
                // from the released mpv.
                if (_isTerminating)
                    return;

                MpvEventProperty property = e.EventProperty;

                switch (e.ReplyUserData)
                {
                    case (ulong)TaskType.Pause:
                        OnMpvPropertyPauseChange(property.DataString);
                        break;

                    case (ulong)TaskType.Duration:
                        OnMpvPropertyDurationChange(property.DataDouble);
                        break;

                    case (ulong)TaskType.Position:
                        OnMpvPropertyPositionChange(property.DataDouble);
                        break;

                    case (ulong)TaskType.EndOfFile:
                        OnMpvEndOfFilePropertyChange(property);
                        break;

                    case (ulong)TaskType.Loop:
                        OnMpvLoopPropertyChange(property);
                        break;

                    case (ulong)TaskType.Volume:
                        OnMpvVolumePropertyChange(property.DataDouble);
                        break;

                    case (ulong)TaskType.Speed:
                        OnMpvSpeedPropertyChange(property.DataDouble);
                        break;

                    case (ulong)TaskType.Width:
                        OnMpvWidthPropertyChange(property.DataLong);
                        break;

                    case (ulong)TaskType.Height:
                        OnMpvHeightPropertyChange(property.DataLong);
                        break;

                    default:
                        return;
                }
            });
        }

        /// <summary>
        /// Property change handler for the is playing property
        /// </summary>
        /// <param name="isPaused">The property's new value</param>
        protected void OnMpvPropertyPauseChange(string isPaused)
        {
            // Pause notifications that arrive while a Step is pending leave _isPlaying unchanged,
            // so the step is not reported as playback starting or stopping.
            if (_currentTaskType != TaskType.Step)
            {
                _state._isPlaying = !MpvToBool(isPaused);
            }
            // Completes both PauseAsync and ResumeAsync, which share TaskType.Pause.
            SetTaskComplete(TaskType.Pause);
        }

        /// <summary>
        /// Property change handler for the current duration of the player's media
        /// </summary>
        /// <param name="seconds">The duration of the media in seconds</param>
        protected void OnMpvPropertyDurationChange(double seconds)
        {
            _state._duration = TimeSpan.FromSeconds(seconds);
            StateChanged?.Invoke(this, new RsMediaPlayerCorePlayerStateArgs(_state));
        }

        /// <summary>
        /// Property change handler for the player's current position
        /// </summary>
        /// <param name="seconds">The position in seconds</param>
        protected void OnMpvPropertyPositionChange(double seconds)
        {
            long frameNumber;
            try
            {
                // A failure to read the estimated frame number is logged and counted as frame 0.
                frameNumber = _mpv?.GetPropertyLong(PROP_ESTIMATED_FRAME_NUMBER) ?? 0;
            }
            catch (MpvAPIException ex)
            {
                LogEvent?.Invoke(this, new RsMediaPlayerLogException(ex));
                frameNumber = 0;
            }

            _state._currentFrame = (int)frameNumber;
            _state._position = TimeSpan.FromSeconds(seconds);
            StateChanged?.Invoke(this, new RsMediaPlayerCorePlayerStateArgs(_state));

            // A forward step ends once the new position is reported and _state already holds it.
            if (_currentTaskType == TaskType.Step)
            {
                SetTaskComplete(TaskType.Step);
            }
        }

        /// <summary>
        /// Event handler for when mpv detects the video file bound width has changed
        /// </summary>
        /// <param name="width">The new width</param>
        protected void OnMpvWidthPropertyChange(long width)
        {
            _state._width = width;
            OnMpvSizeChanged();
        }

        /// <summary>
        /// Event handler for when mpv detects the video file bound height has changed
        /// </summary>
        /// <param name="height">The new height</param>
        protected void OnMpvHeightPropertyChange(long height)
        {
            _state._height = height;
            OnMpvSizeChanged();
        }

        /// <summary>
        /// Informs the renderer of new bounding sizes from mpv
        /// </summary>
        protected void OnMpvSizeChanged()
        {
            // Width and height arrive as separate notifications. Going from 1920x1080 to 1280x720,
            // the renderer can briefly get 1280x1080.
            _renderer?.SetRenderSize((uint)_state._width, (uint)_state._height);
        }

        /// <summary>
        /// Property change handler for the player end of file instances
        /// </summary>
        /// <param name="property">The event property details containing the EOF details</param>
        protected void OnMpvEndOfFilePropertyChange(MpvEventProperty property)
        {
            // When the property is unavailable there is no string value, and the player counts as
            // not at end.
            _state._isEof = false;
            if (property.Format == MpvFormat.String)
            {
                _state._isEof = MpvToBool(property.DataString);
                if (_state._isEof)
                {
                    // A step at the last frame produces no further position change, so it finishes
                    // here.
                    if (_currentTaskType == TaskType.Step)
                    {
                        SetTaskComplete(TaskType.Step);
                    }

                    // Enqueued, not awaited, so it runs after any commands already queued. When
                    // looping, playback just continues.
                    if (!_state._loop)
                        PauseAsync();

                    EndOfFile?.Invoke(this, new RsMediaPlayerCorePlayerStateArgs(_state));
                }
            }
        }

        /// <summary>
        /// Property change handler for the player loop property
        /// </summary>
        /// <param name="property">The event property details containing the loop value</param>
        protected void OnMpvLoopPropertyChange(MpvEventProperty property)
        {
            if (property.Format == MpvFormat.String)
            {
                _state._loop = MpvToBool(property.DataString);
                SetTaskComplete(TaskType.Loop);
            }
        }

        /// <summary>
        /// Property change handler for the player volume property
        /// </summary>
        /// <param name="volume">The new volume of the player</param>
        protected void OnMpvVolumePropertyChange(double volume)
        {
            _state._volume = (int)volume;
            SetTaskComplete(TaskType.Volume);
        }

        /// <summary>
        /// Property change handler for the player speed property
        /// </summary>
        /// <param name="speed">The new speed of the player</param>
        protected void OnMpvSpeedPropertyChange(double speed)
        {
            _state._speed = speed;
            SetTaskComplete(TaskType.Speed);
        }

        /// <summary>
        /// Event handler for mpv file loaded event, cross thread dispatching event back to
        /// the UI thread
        /// </summary>
        protected void _mpv_FileLoaded(object sender, EventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                if (_isTerminating)
                    return;

                _state._isLoaded = true;

                try
                {
                    // Duration and frame count fall back together. If either read fails, both
                    // become 0.
                    _state._duration = TimeSpan.FromSeconds(_mpv.GetPropertyDouble(PROP_DURATION));
                    _state._frameCount = (int)_mpv.GetPropertyLong(PROP_ESTIMATED_FRAME_COUNT);
                }
                catch (Exception)
                {
                    _state._duration = TimeSpan.Zero;
                    _state._frameCount = 0;
                }

                _state._mediaTitle = _mpv.GetPropertyString(PROP_MEDIA_TITLE);
                _state._mediaPath = _mpv.GetPropertyString(PROP_PATH);
                // Load completes before the track list and OnMediaLoaded are published.
                SetTaskComplete(TaskType.Load);
                QueryTrackInfo();
                OnMediaLoaded?.Invoke(this, new RsMediaPlayerCorePlayerStateArgs(_state));
            });
        }

        /// <summary>
        /// Event handler for mpv end file event, cross thread dispatching event back to
        /// the UI thread
        /// </summary>
        protected void _mpv_EndFile(object sender, MpvEndFileEventArgs e)
        {
            CheckBeginInvoke(() =>
            {
                // _isLoaded is cleared before QueryTrackInfo, so it reads no track properties and
                // builds empty lists.
                _state._isLoaded = false;
                _state._position = TimeSpan.Zero;
                _state._duration = TimeSpan.Zero;
                _state._mediaTitle = null;
                _state._mediaPath = null;
                QueryTrackInfo();

                // A failed loadfile ends with an Error end-file instead of FileLoaded, so the
                // pending Load completes here. The other reasons complete a pending Unload. When a
                // new file replaces a loaded one, a Load is pending and the Unload completion
                // matches nothing.
                switch (e.EventEndFile.Reason)
                {
                    case MpvEndFileReason.EndOfFile:
                    case MpvEndFileReason.Quit:
                    case MpvEndFileReason.Redirect:
                    case MpvEndFileReason.Stop:
                        SetTaskComplete(TaskType.Unload);
                        break;

                    case MpvEndFileReason.Error:
                        SetTaskComplete(TaskType.Load);
                        MediaError?.Invoke(this, EventArgs.Empty);
                        break;
                }

                _renderer?.SetForceClear();
            });
        }

        protected void CheckBeginInvoke(Action action)
        {
            // On the UI thread the action runs inline before this returns; otherwise it is queued
            // behind earlier dispatcher work.
            if (_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }

        protected NodeResult CommandNode(params string[] args)
        {
            NodeResult result = null;
            List<NodeRequest> cmdArgs = args.Select(x => new NodeRequest(x)).ToList();
            using (NodeRequest nodeRequest = new NodeRequest(cmdArgs))
            {
                IntPtr ptrNodeRequest = nodeRequest.GetNativePtr();
                IntPtr ptrNodeResult = MarshalHelpers.StructureToPtr(new RsMpvInterop.mpv_node());

                MpvError err = RsFunctions.MpvInterop.CommandNode(_mpv.Handle, ptrNodeRequest, ptrNodeResult);
                result = new NodeResult(RsFunctions, err, ptrNodeResult);
            }
            // The argument nodes are disposed only after the list node that refers to them. The
            // caller disposes the returned result.
            cmdArgs.ForEach(x => x.Dispose());

            return result;
        }

        protected NodeResult GetPropertyNode(string name)
        {
            MpvError err = RsFunctions.MpvInterop.GetProperty(_mpv.Handle, name, MpvFormat.Node, out IntPtr ptrNodeResult);
            return new NodeResult(RsFunctions, err, ptrNodeResult);
        }
        #endregion // Protected Methods
    }
}
