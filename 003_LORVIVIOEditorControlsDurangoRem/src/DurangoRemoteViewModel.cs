using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.MediaPlayer;
using LORVIVIO.Interop.Microsoft.Xbox.XTF;
using LORVIVIO.Platform;

namespace LORVIVIO.Editor.Controls.DurangoRemoteViewer
{
    /// <summary>
    /// Represents a view model for a Xbox One remote viewer.
    /// </summary>
    public class DurangoRemoteViewModel : ConsoleRemoteViewModel
    {
        #region Properties
        /// <summary>
        /// Gets the console manager associated with this remote viewer.
        /// </summary>
        public static XboxConsoleManager ConsoleManager => _consoleManager;
        #endregion Properties

        #region Fields
        /// <summary>
        /// The console manager that manages all xbox devices.
        /// </summary>
        private static XboxConsoleManager _consoleManager;

        /// <summary>
        /// The media player control used to play the remote stream.
        /// </summary>
        private RsMediaPlayer _player;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initialises a new instance of the <see cref="DurangoRemoteViewModel"/> class.
        /// </summary>
        /// <param name="log">
        /// The log object that all messages will be written to.
        /// </param>
        public DurangoRemoteViewModel(ILog log)
            : base(log)
        {
            // The input manager is set before targets are read, so it exists even when no consoles
            // are found.
            RemoteInputManager = new DurangoRemoteInputManager(log);
            Targets.AddRange(GetConsoleTargets(Log));
            foreach (IConsoleTarget target in Targets)
            {
                // The first default console wins; with none marked default, SelectedTarget keeps
                // its base value.
                if (((XboxTargetModel)target)?.IsDefault ?? false)
                {
                    SelectedTarget = target;
                    break;
                }
            }
        }
        #endregion Constructors

        #region Static Functions
        /// <summary>
        /// Gets a collection of console targets.
        /// </summary>
        /// <param name="log">
        /// The log object to write messages to.
        /// </param>
        /// <returns>
        /// A collection of console targets.
        /// </returns>
        public static IList<IConsoleTarget> GetConsoleTargets(ILog log)
        {
            // The console manager is shared through a static field, so every view model after the
            // first reuses the same instance.
            CreateConsoleManager(log);

            List<IConsoleTarget> targets = new List<IConsoleTarget>();
            if (_consoleManager == null)
            {
                return targets;
            }

            try
            {
                XboxConsoleData defaultConsole = new XboxConsoleData();
                // The return value is ignored; if no default is reported, the empty default data
                // matches no console by address.
                _consoleManager.GetDefaultConsole(ref defaultConsole);
                // The callback runs once for each console found and builds the target list; a
                // false result ends the method with whatever was gathered so far.
                if (!_consoleManager.GetConsoles(xbx =>
                {
                    bool isDefault = string.Equals(
                        defaultConsole.GameIPAddress,
                        xbx.GameIPAddress,
                        StringComparison.OrdinalIgnoreCase);
                    XboxTargetModel target = new XboxTargetModel(xbx, isDefault);
                    targets.Add(target);
                }))
                {
                    log.ToolError("Failed to get Xbox targets.");
                    return targets;
                }
                // A console can be reported more than once; only the first entry per game IP
                // address is kept.
                targets = targets
                    .Distinct(x => x.IpAddress)
                    .ToList();

                // Each setup queries its console and may be slow, so they run in parallel. A
                // failure in one is logged as a warning and does not stop the others.
                Parallel.ForEach(targets, xbx =>
                {
                    try
                    {
                        ((XboxTargetModel)xbx).Setup();
                    }
                    catch (Exception ex)
                    {
                        log.ToolExceptionAsWarning(
                            ex,
                            "Failed to setup Xbox: {0}",
                            xbx.AliasName);
                    }
                });
            }
            catch (Exception ex)
            {
                log.ToolExceptionAsWarning(ex, "Failed to get Xbox targets.");
            }

            // Targets whose setup failed or threw have no dev IP address and are dropped, so only
            // consoles that answered are returned.
            return
                targets
                .Where(x => x.DevIpAddress != null)
                .ToList();
        }
        #endregion Static Functions

        #region Overrides
        /// <summary>
        /// Tells the remote control view to start playing the stream from the
        /// specified target.
        /// </summary>
        /// <param name="target">
        /// The target that this control should start streaming from.
        /// </param>
        /// <param name="pauseSeekToEnd">
        /// A value indicating whether the player should, after pausing, seek to
        /// the end of the stream.
        /// </param>
        /// <returns>
        /// A value indicating whether the play operation started successfully.
        /// </returns>
        public override bool Play(IConsoleTarget target, bool pauseSeekToEnd = false)
        {
            // The base class checks must pass first; a false return from it means nothing here
            // touches the player.
            if (!base.Play(target, pauseSeekToEnd))
            {
                return false;
            }

            XboxTargetModel xbxTarget = target as XboxTargetModel;
            if (xbxTarget == null)
            {
                return false;
            }

            try
            {
                // Low latency and caching are turned off before loading so the live stream is not
                // buffered, and playback speed is reset to normal.
                HasPaused = false;
                _player.Player.SetLowLatencyMode();
                _player.Player.SetCache(false);
                _player.SetSpeedAsync(100);

                // Play the stream
                if (!_player.IsMediaLoaded)
                {
                    _player.Player.LoadAsync(
                        "rtsp://" + xbxTarget.ConsoleIpAddress.ToString() + ":11442/video/live");
                }
                _player.Player.ResumeAsync();
            }
            catch (Exception ex)
            {
                Log.ToolException(ex, "Failed to play stream from console: {0}", target.AliasName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Tells the remote control view to pause the stream it is currently playing.
        /// </summary>
        /// <returns>
        /// A value indicating whether the pause operation started successfully.
        /// </returns>
        public override bool Pause()
        {
            if (!base.Pause())
            {
                return false;
            }

            // Streams that cannot pause report failure without changing HasPaused.
            if (_player == null || !_player.CanPause)
            {
                return false;
            }

            try
            {
                _player.Player.PauseAsync();
                HasPaused = true;
            }
            catch (Exception ex)
            {
                Log.ToolException(
                    ex,
                    "Failed to pause stream from console: {0}",
                    SelectedTarget.AliasName);
            }
            return true;
        }

        /// <summary>
        /// Tells the remote control view to stop playing the stream it is currently playing.
        /// </summary>
        /// <returns>
        /// A value indicating whether the stop operation started successfully.
        /// </returns>
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            if (_player == null)
            {
                return false;
            }

            try
            {
                // Unloading clears IsMediaLoaded, so the next Play loads the stream URL again.
                _player.Player.UnloadAsync();
            }
            catch (Exception ex)
            {
                Log.ToolException(ex,
                    "Failed to stop stream from console: {0}",
                    SelectedTarget.AliasName);
            }

            // HasPaused is cleared even if unloading threw, so a stopped view never shows as
            // paused.
            HasPaused = false;
            return true;
        }

        /// <summary>
        /// Releases the unmanaged resources used by this object and optionally
        /// releases the managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Gets a value indicating whether the remote view can being streaming the video.
        /// </summary>
        /// <param name="sender">
        /// Specifies the sender of the execute path.
        /// </param>
        /// <returns>
        /// True if the stream can be played; otherwise, false.
        /// </returns>
        protected override bool CanStream(object sender)
        {
            return _player != null;
        }

        /// <summary>
        /// Gets a value indicating whether the remote view is currently streaming a video.
        /// </summary>
        /// <returns>
        /// True if the remote view is currently streaming a video; otherwise, false.
        /// </returns>
        public override bool IsStreaming()
        {
            if (_player == null)
            {
                return false;
            }
            return _player.IsMediaLoaded && _player.IsPlaying;
        }

        /// <summary>
        /// Gets a value indicating whether the remote view can stop the current video
        /// streaming.
        /// </summary>
        /// <param name="sender">
        /// Specifies the sender of the execute path.
        /// </param>
        /// <returns>
        /// True if the stream can be stopped; otherwise, false.
        /// </returns>
        protected override bool CanStopStream(object sender)
        {
            if (_player == null)
            {
                return false;
            }
            return _player.IsPlaying;
        }

        protected override void OnVolumeChanged()
        {
            if (_player != null)
            {
                // Volume is treated as a 0 to 1 fraction and scaled to 0 to 100; for example 0.456
                // gives 45, and 1.2 is clamped to 100.
                _player.Volume = ((int)(Volume * 100)).Clamp(0, 100);
            }
        }
        #endregion Overrides

        #region User Functions
        /// <summary>
        /// Used by the remote viewer control to provide us with a reference to
        /// its control.
        /// </summary>
        /// <param name="player">
        /// The player on the remote viewer control.
        /// </param>
        internal void Create(RsMediaPlayer player)
        {
            // CanStream and the other checks stay false until this has stored a player.
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }
            this._player = player;
        }
        #endregion User Functions

        #region Private Functions
        /// <summary>
        /// Creates the xbox console manager member-data object if it hasn't been
        /// created already.
        /// </summary>
        /// <param name="log">
        /// The log object to write messages to.
        /// </param>
        private static void CreateConsoleManager(ILog log)
        {
            // Without the SDK console manager installed, no manager is made and target lookup
            // returns an empty list.
            if (!PlatformSDK.IsDurangoConsoleManagerInstalled())
            {
                return;
            }

            if (_consoleManager == null)
            {
                _consoleManager = new XboxConsoleManager();
                if (!_consoleManager.Create())
                {
                    log.ToolError("Unable to create the Xbox Console Manager.");
                    // On a failed create the field is cleared, so the next call tries again
                    // instead of using a broken manager.
                    _consoleManager = null;
                    return;
                }
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.DurangoRemoteViewer.DurangoRemoteViewModel {Class}
} // LORVIVIO.Editor.Controls.DurangoRemoteViewer {Namespace}
