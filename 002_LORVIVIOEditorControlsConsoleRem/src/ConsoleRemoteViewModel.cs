using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Images;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// The view model base of the console remote viewers: targets, the selected target, remote
    /// input, recording, and the playback state and commands the views bind to.
    /// </summary>
    public abstract class ConsoleRemoteViewModel : NotifyPropertyChangedBase, IDisposable
    {
        #region Fields
        private IConsoleTarget _selectedTarget;
        private ConsoleRemoteInputManager _remoteInputManager;
        private RemoteViewRecorder _recorder;
        private bool _created;
        private bool _autoPlay;
        private bool _keepRemoteViewAlive;
        private bool _hasPaused;
        private ulong _seek;
        private ulong _duration;
        private Visibility _timeScrubberVisibility;
        private BitmapSource _playPauseIcon;
        private double _volume;
        private bool _isMuted;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the log that messages are written to.
        /// </summary>
        public ILog Log { get; private set; }

        /// <summary>
        /// Gets the console targets this viewer can stream from.
        /// </summary>
        public ObservableCollection<IConsoleTarget> Targets { get; private set; }

        /// <summary>
        /// Gets or sets the target to stream from; the remote input manager follows it.
        /// </summary>
        public IConsoleTarget SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                if (SetProperty(ref _selectedTarget, value) && _remoteInputManager != null)
                {
                    _remoteInputManager.Target = value;
                }
            }
        }

        /// <summary>
        /// Gets the remote input manager of the platform.
        /// </summary>
        public ConsoleRemoteInputManager RemoteInputManager
        {
            get { return _remoteInputManager; }
            protected set
            {
                if (SetProperty(ref _remoteInputManager, value) && value != null)
                {
                    value.Target = _selectedTarget;
                }
            }
        }

        /// <summary>
        /// Gets the live stream recorder of the platform.
        /// </summary>
        public RemoteViewRecorder Recorder
        {
            get { return _recorder; }
            protected set { SetProperty(ref _recorder, value); }
        }

        /// <summary>
        /// Gets whether the view has created the remote viewer.
        /// </summary>
        public bool Created
        {
            get { return _created; }
            protected set { SetProperty(ref _created, value); }
        }

        /// <summary>
        /// Gets or sets whether the view plays the selected target once it is created.
        /// </summary>
        public bool AutoPlay
        {
            get { return _autoPlay; }
            set { SetProperty(ref _autoPlay, value); }
        }

        /// <summary>
        /// Gets or sets whether the remote viewer outlives the view's unloading.
        /// </summary>
        public bool KeepRemoteViewAlive
        {
            get { return _keepRemoteViewAlive; }
            set { SetProperty(ref _keepRemoteViewAlive, value); }
        }

        /// <summary>
        /// Gets or sets whether the stream has been paused since it was forwarded to live.
        /// </summary>
        public bool HasPaused
        {
            get { return _hasPaused; }
            set { SetProperty(ref _hasPaused, value); }
        }

        /// <summary>
        /// Gets or sets the position in the paused stream; setting it seeks the stream there.
        /// </summary>
        public ulong Seek
        {
            get { return _seek; }
            set
            {
                _seek = value;
                OnSeekChanged();
            }
        }

        /// <summary>
        /// Gets or sets the length of the paused stream.
        /// </summary>
        public ulong Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the time scrubber: hidden until a pause shows it.
        /// </summary>
        public Visibility TimeScrubberVisibility
        {
            get { return _timeScrubberVisibility; }
            set { SetProperty(ref _timeScrubberVisibility, value); }
        }

        /// <summary>
        /// Gets or sets the play/pause button's icon.
        /// </summary>
        public BitmapSource PlayPauseIcon
        {
            get { return _playPauseIcon; }
            set { SetProperty(ref _playPauseIcon, value); }
        }

        /// <summary>
        /// Gets or sets the volume, from 0 to 1.
        /// </summary>
        public double Volume
        {
            get { return _volume; }
            set
            {
                if (SetProperty(ref _volume, value))
                {
                    OnVolumeChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the sound is muted.
        /// </summary>
        public bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                if (SetProperty(ref _isMuted, value))
                {
                    OnVolumeChanged();
                }
            }
        }

        /// <summary>
        /// Gets the command that plays the selected target, or pauses it while it streams.
        /// </summary>
        public ICommand PlayPauseCommand { get; private set; }

        /// <summary>
        /// Gets the command that stops the stream.
        /// </summary>
        public ICommand StopCommand { get; private set; }

        /// <summary>
        /// Gets the command that forwards a paused stream to live.
        /// </summary>
        public ICommand ForwardStreamCommand { get; private set; }

        /// <summary>
        /// Gets the command that saves the stream.
        /// </summary>
        public ICommand SaveStreamCommand { get; private set; }
        #endregion

        #region Constructors
        protected ConsoleRemoteViewModel(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            Log = log;
            Targets = new ObservableCollection<IConsoleTarget>();
            _timeScrubberVisibility = Visibility.Hidden;
            _playPauseIcon = RemoteViewerImages.PlayIcon;
            _volume = 1.0;

            PlayPauseCommand = new RelayCommand(PlayPauseAction, CanStream);
            StopCommand = new RelayCommand(sender => Stop(), CanStopStream);
            ForwardStreamCommand = new RelayCommand(ForwardStreamAction, CanForwardStream);
            SaveStreamCommand = new RelayCommand(SaveStreamAction, CanStopStream);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts streaming the target. The base says whether the subclass may go on: a target
        /// is given and the stream can play.
        /// </summary>
        public virtual bool Play(IConsoleTarget target, bool pauseSeekToEnd = true)
        {
            return target != null && CanStream();
        }

        /// <summary>
        /// Pauses the stream. The base says whether the subclass may go on: it is streaming.
        /// </summary>
        public virtual bool Pause()
        {
            return IsStreaming();
        }

        /// <summary>
        /// Stops the stream. The base hides the time scrubber, clears the pause and says whether
        /// the subclass may go on: the stream can be stopped.
        /// </summary>
        public virtual bool Stop()
        {
            if (!CanStopStream())
            {
                return false;
            }

            ResetSeeking();
            HasPaused = false;
            return true;
        }

        /// <summary>
        /// Saves the stream to the file. The base says whether the subclass may go on: a file is
        /// given and there is a stream.
        /// </summary>
        public virtual bool SaveStream(string filepath)
        {
            return !String.IsNullOrEmpty(filepath) && CanStopStream();
        }

        /// <summary>
        /// Gets whether the stream is playing.
        /// </summary>
        public abstract bool IsStreaming();

        /// <summary>
        /// Stops remote input and drops any recording's temporary files.
        /// </summary>
        public virtual void Dispose()
        {
            _remoteInputManager?.Dispose();
            _recorder?.ForceCleanupTemporaryFiles();
        }

        /// <summary>
        /// Whether the stream can be played or paused.
        /// </summary>
        protected virtual bool CanStream(object sender = null)
        {
            return true;
        }

        /// <summary>
        /// Whether there is a stream to stop or save.
        /// </summary>
        protected virtual bool CanStopStream(object sender = null)
        {
            return IsStreaming() || HasPaused;
        }

        /// <summary>
        /// Whether a paused stream can be forwarded to live.
        /// </summary>
        protected virtual bool CanForwardStream(object sender = null)
        {
            return HasPaused && CanStream(sender);
        }

        /// <summary>
        /// Forwards a paused stream to live: hides the time scrubber and plays on.
        /// </summary>
        protected virtual void ForwardStreamAction(object sender)
        {
            ResetSeeking();
            Play(SelectedTarget);
            HasPaused = false;
        }

        /// <summary>
        /// Asks for an MP4 file and saves the stream to it.
        /// </summary>
        protected virtual void SaveStreamAction(object sender = null)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "MP4 files (*.MP4)|*.MP4";
            if (dlg.ShowDialog() == true)
            {
                SaveStream(dlg.FileName);
            }
        }

        /// <summary>
        /// Called when Volume or IsMuted changes: applies them to the stream.
        /// </summary>
        protected abstract void OnVolumeChanged();

        /// <summary>
        /// Called when Seek is set: moves the paused stream there. A viewer without a time
        /// scrubber keeps this one, which does nothing.
        /// </summary>
        protected virtual void OnSeekChanged()
        {
        }

        /// <summary>
        /// Hides the time scrubber again.
        /// </summary>
        protected void ResetSeeking()
        {
            TimeScrubberVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Pauses the stream while it plays, else plays the selected target.
        /// </summary>
        private void PlayPauseAction(object sender)
        {
            if (IsStreaming())
            {
                Pause();
            }
            else
            {
                Play(SelectedTarget);
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.ConsoleRemoteViewer.ConsoleRemoteViewModel {Class}
} // LORVIVIO.Editor.Controls.ConsoleRemoteViewer {Namespace}
