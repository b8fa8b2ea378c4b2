using System;
using System.Collections.Generic;
using System.Linq;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Base.Logging;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using LORVIVIO.Platform;
using ProsperoTMLib;
using ProsperoRVAPILib;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using static LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Images.RemoteViewerImages;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    /// <summary>
    /// Remote Viewier Model for Prospero targets based on ProsperoTMLib and ProsperoRVAPILib.  
    /// </summary>
    public class ProsperoRemoteViewModel : ConsoleRemoteViewModel
    {
        #region Fields

        /// <summary>
        /// Target Manager API
        /// </summary>
        private static ITMAPI _tmApi;

        /// <summary>
        /// Remote Viewer API
        /// </summary>
        private IProsperoRvApi _remoteViewApi;

        /// <summary>
        /// Remote Viewer Context
        /// </summary>
        private IProsperoRvContext _remoteViewContext;

        /// <summary>
        /// Current session status
        /// </summary>
        private SceProsperoRvSessionStatus _status;

        /// <summary>
        /// Current stream URL
        /// </summary>
        private string _currentUrl;

        /// <summary>
        /// Determines if adaptive streaming is enabled.
        /// </summary>
        private bool _adaptiveStreaming;

        /// <summary>
        /// Determines if the initial bandwidth test is skipped.
        /// </summary>
        private bool _skipBandwidthTest;

        /// <summary>
        /// Determines whether the viewer will connect as a remote view observer or as a full debug
        /// connection.
        /// </summary>
        private bool _remoteViewOnly;
        #endregion // Fields

        #region Properties

        /// <summary>
        /// Target Manager API.
        /// </summary>
        public static ITMAPI TmApi => _tmApi;

        /// <summary>
        /// Remote Viewer API context.
        /// </summary>
        public IProsperoRvContext RemoteViewContext => _remoteViewContext;
        /// <summary>
        /// Determines whether the viewer should connect on a debug or remote view only level. 
        /// </summary>
        public bool RemoteViewOnly
        {
            get { return _remoteViewOnly; }
            set { SetProperty(ref _remoteViewOnly, value); }
        }


        /// <summary>
        /// Determines if adaptive streaming is enabled.
        /// </summary>
        public bool AdaptiveStreaming
        {
            get { return _adaptiveStreaming; }
            set { SetProperty(ref _adaptiveStreaming, value); }
        }

        /// <summary>
        /// Determines if the initial bandwidth test is skipped.
        /// </summary>
        public bool SkipBandwidthTest
        {
            get { return _skipBandwidthTest; }
            set { SetProperty(ref _skipBandwidthTest, value); }
        }
        #endregion // Properties

        #region Constructor(s)

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProsperoRemoteViewModel(ILog log) : this(log, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProsperoRemoteViewModel(ILog log, ITarget instance) : base(log)
        {
            RemoteInputManager = new ProsperoRemoteInputManager(log);
            Recorder = new ProsperoRemoteViewRecorder(this, log);
            
            _status = SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL;
            _adaptiveStreaming = false;
            _skipBandwidthTest = false;

            if (instance != null)
            {
                // With an explicit instance only that target is offered and the target manager is
                // not queried.
                // A target that is not powered on or fails to initialise is neither selected nor
                // listed.
                SelectedTarget = CreateProsperoTarget(instance, log);
                if (SelectedTarget != null)
                {
                    Targets.Add(SelectedTarget);
                }
            }
            else
            {
                Targets.AddRange(GetConsoleTargets(Log));
                // Picks the first target flagged as default and stops; if none is flagged,
                // SelectedTarget stays unset.
                foreach (var target in Targets)
                {
                    var ps5Target = (target as ProsperoTargetModel);
                    if (ps5Target?.Target?.Default == true)
                    {
                        SelectedTarget = target;
                        return;
                    }
                }
            }
        }
        #endregion // Constructor(s)

        #region ConsoleRemoteViewModel Overrides

        /// <summary>
        /// Gets a list of available console targets from the Prospero target manager.
        /// Requires the Target Manager server to be installed.
        /// </summary>
        /// <returns>List of IConsoleTarget targets</returns>
        public static IList<IConsoleTarget> GetConsoleTargets(ILog log)
        {
            CreateTargetManager(log);

            var consoleTargets = new List<IConsoleTarget>();
            if (_tmApi == null)
            {
                return consoleTargets;
            }

            try
            {
                // An exception part way through the enumeration keeps the targets already added
                // and returns them.
                foreach (ITarget target in _tmApi.Targets)
                {
                    var model = CreateProsperoTarget(target, log);
                    if (model != null)
                    {
                        consoleTargets.Add(model);
                    }
                }
            }
            catch (Exception e)
            {
                log.ToolExceptionAsWarning(e, "Failed to get Prospero targets.");
            }

            return consoleTargets;
        }
        /// <summary>
        /// Create the remote viewer context but don't associate it with a render window target. 
        /// Useful for capturing all non-input related console view settings in an invisible context.
        /// </summary>
        /// <param name="eventHandler"></param>
        /// <returns></returns>
        public bool CreateNoWindow(IProsperoRvEvent eventHandler)
        {
            return Create(IntPtr.Zero, eventHandler);
        }

        /// <summary>
        /// Create the remote viewer context and assoicate the target render window. 
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="eventHandler"></param>
        /// <returns></returns>
        public bool Create(IntPtr hwnd, IProsperoRvEvent eventHandler)
        {
            try 
            {
                _remoteViewApi = new ProsperoRvApiClass();
                _remoteViewApi.CreateContext(eventHandler, 0, ref _remoteViewContext);
                if (hwnd != IntPtr.Zero)
                {
                    // IntPtr has no direct conversion to ulong, so the handle goes through long
                    // first.
                    _remoteViewContext.AddRenderWindowTarget((ulong)(long)hwnd, 0);
                }

                Created = true;
                return true;
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                // If CreateContext itself failed, the context may still be null and the log
                // message is then empty.
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
            }
            catch (Exception e)
            {
                Log.ToolException(e, "Unable to create remote viewer.");
            }
            // On failure Created is left unchanged and the caller gets false.
            return false;
        }

        /// <summary>
        /// Handle releasing of early native dependencies this class relies upon before closing the application.
        /// </summary>
        public void Shutdown()
        {
            // Nothing to release if Create never succeeded or Shutdown already ran.
            if (_remoteViewContext == null)
            {
                return;
            }

            try
            {
                // Stop closes the session before the COM objects are released; the finally
                // releases them even if Stop throws.
                Stop();
            }
            finally
            {
                Marshal.FinalReleaseComObject(_remoteViewContext);
                Marshal.FinalReleaseComObject(_remoteViewApi);
                _remoteViewContext = null;
                _remoteViewApi = null;

                // Resetting to NULL makes the next Play after a new Create take the Open path
                // rather than Resume.
                _status = SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL;
                Created = false;
            }
        }
        /// <summary>
        /// Play the remote view stream.
        /// </summary>
        public override bool Play(IConsoleTarget target, bool pauseSeekToEnd = true)
        {
            if (!base.Play(target, pauseSeekToEnd))
            {
                return false;
            }

            var prosperoTarget = target as ProsperoTargetModel;
            if (prosperoTarget == null)
            {
                return false;
            }

            try
            {
                // Check if the target is currently connected.  Connect as necessary.
                if (!prosperoTarget.IsConnected())
                {
                    if (prosperoTarget.IsAvailable())
                    {
                        if (RemoteViewOnly)
                        {
                            prosperoTarget.ConnectAsObserver(false);
                        }
                        else
                        {
                            prosperoTarget.Connect(false);
                        }
                    }

                    // If we still aren't connected we need to check if remote view is allowed.
                    // If it's not allowed and we are not connected, we should totally ignore this play request.
                    if (!prosperoTarget.IsRemoteViewAllowed())
                    {
                        Log.ToolErrorCtx("ProsperoRemoteViewer", "Attempted to start streaming on a target that is not connected and not set to remote view only.");
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.ToolExceptionCtx("ProsperoRemoteViewer", e, "Unable to verify if console is connected.");
                return false;
            }

            // bool.ToString() gives "True"/"False", lowercased here to "true"/"false" for the
            // query string.
            Dictionary<string, string> queryStrings = new Dictionary<string, string>
            {
                { "skip_bandwidth_test", SkipBandwidthTest.ToString().ToLower() },
                { "adaptive_streaming", AdaptiveStreaming.ToString().ToLower() }
            };
            if (RemoteViewOnly)
            {
                // Only added in observer mode, so its value is always "false" here; a full
                // connection omits the key.
                queryStrings.Add("connect_to_target", (!RemoteViewOnly).ToString().ToLower());
            }

            string url = RemoteViewerUtils.CreateSceConnectionUrl(LORVIVIO.Platform.Platform.Prospero, prosperoTarget.Target.HostName, queryStrings);

            // Only COMException is caught here; any other exception from the context propagates to
            // the caller.
            try
            {
                // Any other status, such as PLAYING, falls through with no call to the context,
                // but Play still returns true and reapplies the volume.
                if (_status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL)
                {
                    _currentUrl = url;
                    _remoteViewContext.Open(_currentUrl);
                    _remoteViewContext.Play();
                }
                else if (_status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_STOPPED)
                {
                    // The URL encodes host name, bandwidth test, adaptive and observer flags, so
                    // switching target or toggling a flag reopens the session instead of resuming
                    // the old one. After Stop() the context is already closed and _currentUrl is
                    // null, so this branch is always taken then.
                    if (url != _currentUrl)
                    {
                        try
                        {
                            // Close will throw an exception if this happens, so we just 
                            // attempt to avoid connecting to stale URL.
                            _remoteViewContext.Close();
                        }
                        catch (Exception)
                        {
                        }

                        // Reached whether or not Close succeeded, so a stale session never blocks
                        // opening the new URL.
                        _currentUrl = url;
                        _remoteViewContext.Open(_currentUrl);
                        _remoteViewContext.Play();
                    }
                    else
                    {
                        _remoteViewContext.Resume();
                    }
                }
                else if (_status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PAUSED)
                {
                    if (url != _currentUrl)
                    {
                        _currentUrl = url;
                        _remoteViewContext.Stop();
                        _remoteViewContext.Close();
                        _remoteViewContext.Open(_currentUrl);
                        _remoteViewContext.Play();
                    }
                    else
                    {
                        _remoteViewContext.Resume();

                        if (pauseSeekToEnd)
                        {
                            // Forward to the end.
                            _remoteViewContext.Seek(0xffffffffffffffff, 0);
                        }
                    }
                }
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
                return false;
            }

            // Applies the current volume and mute state to the session just opened or resumed.
            OnVolumeChanged();

            return true;
        }

        /// <summary>
        /// Pause the remote view stream.
        /// </summary>
        public override bool Pause()
        {
            if (!base.Pause())
            {
                return false;
            }

            try
            {
                _remoteViewContext.Pause();
                // The paused position and total duration feed the time scrubber, which only
                // becomes visible once paused.
                ulong currentPosition, duration;
                _remoteViewContext.GetPosition(out currentPosition, out duration);

                Seek = currentPosition;
                NotifyPropertyChanged(nameof(Seek));

                Duration = duration;
                TimeScrubberVisibility = Visibility.Visible;

                // Enables the forward-to-live command via CanForwardStream.
                HasPaused = true;
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stop the remote view stream.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            try
            {
                _remoteViewContext.Stop();
                _remoteViewContext.Close();
                // Clearing the URL forces the next Play to reopen rather than resume, since any
                // new URL differs from null.
                _currentUrl = null;
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Save the remote view stream.
        /// </summary>
        public override bool SaveStream(string filepath)
        {
            if (!base.SaveStream(filepath))
            {
                return false;
            }

            try
            {
                _remoteViewContext.Save($"file:///{filepath}");
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the remote view is currently streaming.
        /// </summary>
        public override bool IsStreaming()
        {
            return _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PLAYING;
        }

        /// <summary>
        /// Handle an SceProsperoRvSessionStatus event from the context controller.
        /// </summary>
        public void SetSessionStatus(SceProsperoRvSessionStatus status)
        {
            _status = status;
            // Shows Pause only while playing; every other status shows Play.
            PlayPauseIcon = _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PLAYING ? PauseIcon : PlayIcon;
            // Commands whose CanExecute depends on _status are not re-evaluated by WPF until
            // requery is forced.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion // ConsoleRemoteViewModel Overrides

        #region Event Handlers
        /// <inheritdoc/>
        protected override void ForwardStreamAction(object sender)
        {
            ResetSeeking();
            try
            {
                // Seeks before Play so that Play's resume starts from the new position; Play's
                // result is not checked.
                _remoteViewContext.Seek(0xffffffffffffffff, 0);
                Play(SelectedTarget);
                // Hides the forward command again until the next pause.
                HasPaused = false;
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
            }
        }

        /// <inheritdoc/>
        protected override void SaveStreamAction(object sender = null)
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "MP4 files (*.MP4)|*.MP4";
            if (dlg.ShowDialog() == true)
            {
                SaveStream(dlg.FileName);
            }
        }

        /// <inheritdoc/>
        protected override bool CanStream(object sender = null)
        {
            // Any status outside these four disables streaming commands.
            return _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL
                || _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PLAYING
                || _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_PAUSED
                || _status == SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_STOPPED;
        }

        /// <inheritdoc/>
        protected override bool CanForwardStream(object sender = null)
        {
            return HasPaused && CanStream();
        }

        /// <inheritdoc/>
        protected override bool CanStopStream(object sender = null)
        {
            // Stop stays enabled whenever a session exists, even if the base class would disable
            // it.
            return base.CanStopStream(sender) || _status != SceProsperoRvSessionStatus.SCE_PROSPERO_RV_SESSION_STATUS_NULL;
        }

        /// <inheritdoc/>
        protected override void OnVolumeChanged()
        {
            try
            {
                // May be raised before Create or after Shutdown, when there is no context.
                if (_remoteViewContext == null)
                {
                    return;
                }

                if (IsMuted)
                {
                    // Muting sends zero to the context but leaves Volume untouched, so unmuting
                    // restores the previous level.
                    _remoteViewContext.Volume = 0;
                }
                else
                {
                    _remoteViewContext.Volume = Volume;
                }
            }
            catch (COMException ce)
            {
                string errorString = string.Empty;
                _remoteViewContext?.GetErrorDescription(ce.ErrorCode, ref errorString);
                Log.ToolException(ce, errorString);
            }
        }
        
        /// <inheritdoc/>
        protected override void OnSeekChanged()
        {
            try
            {
                _remoteViewContext.Seek(Seek, 0);
            }
            catch (COMException ce)
            {
                Log.ToolException(ce, "Target seek failed.");
            }
        }
        #endregion // Event Handlers

        #region Private Helper Methods

        /// <summary>
        /// Creates the Prospero Target Manager API
        /// </summary>
        private static void CreateTargetManager(ILog log)
        {
            // Without the server installed _tmApi stays null and GetConsoleTargets returns an
            // empty list.
            if (!PlatformSDK.IsProsperoTargetManagerServerInstalled())
            {
                return;
            }

            // The API is static and created once, then shared by every view model instance.
            if (_tmApi == null)
            {
                try
                {
                    _tmApi = new TMAPI();
                    _tmApi.CheckCompatibility(eCompileTimeVersion.COMPILE_TIME_VERSION);
                }
                catch (COMException ce)
                {
                    // An incompatible API is dropped, so the next call tries again.
                    _tmApi = null;
                    log.ToolException(ce, "Unable to create the Prospero Target Manager API.");
                }
            }
        }
        /// <summary>
        /// Creates a Prospero target from the provided Target Manager API ITarget object.
        /// </summary>
        private static ProsperoTargetModel CreateProsperoTarget(ITarget target, ILog log)
        {
            try
            {
                string name = target.HostName;
                var displayPowerState = target.PowerState.DisplayPowerState;
                // Kits whose display is not powered on are skipped, and null is returned so
                // callers can filter them out.
                if (displayPowerState != eDisplayPowerState.DISPLAY_POWER_STATE_ON)
                {
                    log.Warning(
                        $"Ignoring PS5 target {name} as power status is {displayPowerState}");
                    return null;
                }

                return new ProsperoTargetModel(log, target);
            }
            catch (Exception e)
            {
                // Errors reading one target are logged as warnings so the remaining targets can
                // still be listed.
                log.ToolExceptionAsWarning(e, "Exception initializing Prospero target.");
            }

            return null;
        }
        #endregion // Private Helper Methods
    } // ProsperoRemoteViewModel
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer
