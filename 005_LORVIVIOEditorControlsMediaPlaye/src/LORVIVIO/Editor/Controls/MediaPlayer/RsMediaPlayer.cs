using LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Core = LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.RsMediaPlayerCore;

namespace LORVIVIO.Editor.Controls.MediaPlayer
{
    /// <summary>
    /// Media player control. mpv draws either into a child window (UseEmbeddedWindow) or, by default,
    /// through the OpenGL renderer into an Image. The player is made on first use of <see cref="Player"/>,
    /// so UseEmbeddedWindow must be set before that. It answers the command bar's play/pause
    /// (MediaCommands.TogglePlayPause), load (ApplicationCommands.Open) and unload (MediaCommands.Stop).
    /// </summary>
    public class RsMediaPlayer : ContentControl
    {
        #region Fields
        private readonly Image _image;
        private readonly RsGameViewportHost _host;
        private bool _useEmbeddedWindow;
        private Core _player;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// True to give mpv a child window of its own instead of the Image and the renderer.
        /// </summary>
        public bool UseEmbeddedWindow
        {
            get { return _useEmbeddedWindow; }
            set
            {
                _useEmbeddedWindow = value;
                Content = value ? (UIElement)_host : _image;
            }
        }

        /// <summary>
        /// The player behind this control.
        /// </summary>
        public Core Player
        {
            get
            {
                if (_player == null)
                {
                    _player = UseEmbeddedWindow ? new Core(_host.HostHandle, Dispatcher) : new Core(_image, Dispatcher);
                }
                return _player;
            }
        }

        public bool IsMediaLoaded => _player != null && _player.GetState()._isLoaded;

        public bool IsPlaying => _player != null && _player.GetState()._isPlaying;

        public bool CanPause => IsMediaLoaded && IsPlaying;

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Volume
        {
            get { return Player.GetState()._volume; }
            set { Player.SetVolumeAsync(value); }
        }

        /// <summary>
        /// Playback speed as a multiple of normal speed, e.g. 1.5.
        /// </summary>
        public double Speed
        {
            get { return Player.GetState()._speed; }
            set { Player.SetSpeedAsync(value); }
        }
        #endregion // Properties

        #region Constructors
        static RsMediaPlayer()
        {
            CommandManager.RegisterClassCommandBinding(typeof(RsMediaPlayer), new CommandBinding(MediaCommands.TogglePlayPause, OnTogglePlayPause));
            CommandManager.RegisterClassCommandBinding(typeof(RsMediaPlayer), new CommandBinding(ApplicationCommands.Open, OnLoad));
            CommandManager.RegisterClassCommandBinding(typeof(RsMediaPlayer), new CommandBinding(MediaCommands.Stop, OnUnload));
        }

        public RsMediaPlayer()
        {
            _image = new Image { Stretch = Stretch.Uniform };
            _host = new RsGameViewportHost();
            Content = _image;
            Dispatcher.ShutdownStarted += (s, e) => _player?.Dispose();
        }
        #endregion // Constructors

        #region Public Methods
        /// <summary>
        /// Sets the speed in percent of normal speed: 100 is normal.
        /// </summary>
        public Task SetSpeedAsync(double speedPercent)
        {
            return Player.SetSpeedAsync(speedPercent / 100.0);
        }
        #endregion // Public Methods

        #region Command Handlers
        private static void OnTogglePlayPause(object target, ExecutedRoutedEventArgs args)
        {
            RsMediaPlayer player = (RsMediaPlayer)target;
            if (player.IsPlaying)
                player.Player.PauseAsync();
            else
                player.Player.ResumeAsync();
        }

        private static void OnLoad(object target, ExecutedRoutedEventArgs args)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                ((RsMediaPlayer)target).Player.LoadAsync(dialog.FileName);
            }
        }

        private static void OnUnload(object target, ExecutedRoutedEventArgs args)
        {
            ((RsMediaPlayer)target).Player.UnloadAsync();
        }
        #endregion // Command Handlers
    }
}
