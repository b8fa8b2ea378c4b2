/*
 * Drives one remote viewer session for a console target. It lists powered-on targets through a
 * shared Target Manager, creates and releases the viewer context, and turns play, pause, stop,
 * seek, save and volume requests into calls on that context. Apart from the constructor and
 * Shutdown, which reset it to closed, the session status field is written only by
 * SetSessionStatus, which OrbisRvEvent calls when the viewer reports a status change; Play chooses
 * between opening, reopening and resuming from that status. Create must succeed before Play,
 * Pause, Stop, Save or Seek, since those call the context directly. The constructor also builds
 * the Orbis input manager and recorder, then selects either the given target or the Target
 * Manager's default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using LORVIVIO.Base.Extensions;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Images;
using LORVIVIO.Platform;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Represents a view model for the Orbis Remote Viewer.
    /// </summary>
    public class OrbisRemoteViewModel : ConsoleRemoteViewModel
    {
        #region Fields
        /// <summary>
        /// Orbis Target Manager.
        /// </summary>
        private static ortmapix64.ORTMAPI _tmApi = null;

        /// <summary>
        /// Core COM interface for interacting with the remote viewer.
        /// </summary>
        private RvCApi64.IRvApi _remoteViewApi;

        /// <summary>
        /// Remote viewer context for initialisation when we need it.
        /// </summary>
        private RvCApi64.IRvContext _remoteViewContext;

        /// <summary>
        /// Current status, as set by remote viewer event.
        /// </summary>
        private RvCApi64.SceRvSessionStatus _status;

        /// <summary>
        /// Current SCE Uri.
        /// </summary>
        private string _currentUrl;

        /// <summary>
        /// Private field for the <see cref="AdaptiveStreaming"/> property.
        /// </summary>
        private bool _adaptiveStreaming;

        /// <summary>
        /// Private field for the <see cref="SkipBandwidthTest"/> property.
        /// </summary>
        private bool _skipBandwidthTest;

        /// <summary>
        /// Private field for the <see cref="RemoteViewOnly"/> property.
        /// </summary>
        private bool _remoteViewOnly;
        #endregion

        #region Properties

        /// <summary>
        /// Gets Orbis Target Manager.
        /// </summary>
        public static ortmapix64.ORTMAPI TmApi
        {
            // The Target Manager is shared across all view models. It is kept once created, and
            // stays null if the server is not installed or creation fails.
            get { return _tmApi; }
        }

        /// <summary>
        /// Null until Create succeeds, and null again after Shutdown; the recorder casts it to
        /// IRvContext2 to register its audio and video callbacks and reads session info from it.
        /// </summary>
        public RvCApi64.IRvContext RemoteViewContext
        {
            get { return _remoteViewContext; }
        }

        /// <summary>
        /// Gets or sets whether we should only allow viewing, or if we also
        /// want to allow input. Setting this to 'false' is useful for development purpose,
        /// only.
        /// </summary>
        public bool RemoteViewOnly
        {
            get { return _remoteViewOnly; }
            set { SetProperty(ref _remoteViewOnly, value); }
        }

        /// <summary>
        /// Sent to the console as the lowercase adaptive_streaming option in the URL that Play
        /// builds. Because Play compares that URL with the current one, changing this while paused
        /// or ready makes the next Play reopen the session instead of resuming it.
        /// </summary>
        public bool AdaptiveStreaming
        {
            get { return _adaptiveStreaming; }
            set { SetProperty(ref _adaptiveStreaming, value); }
        }

        /// <summary>
        /// Sent as skip_bandwidth_test in lowercase, so true becomes "true"; like
        /// AdaptiveStreaming, it is part of the URL that Play compares.
        /// </summary>
        public bool SkipBandwidthTest
        {
            get { return _skipBandwidthTest; }
            set { SetProperty(ref _skipBandwidthTest, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Programmed Constructor. Creates Target Manager, and attempts to find and connect
        /// to the given devkit.
        /// </summary>
        public OrbisRemoteViewModel(ILog log)
            : this(log, null)
        {
        }

        /// <summary>
        /// Programmed Constructor. Creates Target Manager, and attempts to find and connect
        /// to the given devkit.
        /// </summary>
        public OrbisRemoteViewModel(ILog log, ortmapix64.ITarget instance)
            : base(log)
        {
            // Reset properties.
            RemoteInputManager = new OrbisRemoteInputManager(log);
            // The recorder is given this view model so it can reach RemoteViewContext when
            // recording starts and stops.
            Recorder = new OrbisRemoteViewRecorder(this, log);
            // Starting closed makes the first Play open a new session rather than resume one.
            _status = RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED;
            _adaptiveStreaming = false;
            _skipBandwidthTest = false;

            if (instance != null)
            {
                // A target that is not powered on or fails to initialise is neither selected nor
                // listed.
                SelectedTarget = CreateOrbisTarget(instance, log);
                if (SelectedTarget != null)
                {
                    Targets.Add(SelectedTarget);
                }
            }
            else
            {
                // Every powered-on target the Target Manager lists is added; the first one flagged
                // Default becomes selected, and if none is flagged nothing is selected.
                Targets.AddRange(GetConsoleTargets(Log));
                foreach (IConsoleTarget target in Targets)
                {
                    OrbisTargetModel oTarget = (OrbisTargetModel)target;
                    // Comparing with true treats a null target as not default.
                    if (oTarget?.Target?.Default == true)
                    {
                        SelectedTarget = target;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ensures the shared Target Manager exists, then wraps each listed target that is powered
        /// on. An uninstalled server or a failed creation yields an empty list. An exception during
        /// enumeration is logged as a warning, and the targets gathered up to that point are still
        /// returned.
        /// </summary>
        public static IList<IConsoleTarget> GetConsoleTargets(ILog log)
        {
            CreateTargetManager(log);
            List<IConsoleTarget> targets = new List<IConsoleTarget>();
            if (_tmApi == null)
            {
                return targets;
            }

            try
            {
                // The Targets property comes back untyped, so it is treated as an Array and each
                // element is cast to ITarget.
                foreach (object instance in (Array)_tmApi.Targets)
                {
                    IConsoleTarget target = CreateOrbisTarget((ortmapix64.ITarget)instance, log);
                    if (target != null)
                    {
                        targets.Add(target);
                    }
                }
            }
            catch (Exception ex)
            {
                log.ToolExceptionAsWarning(ex, "Failed to get Orbis targets.");
            }

            return targets;
        }

        /// <summary>
        /// Creates the remote viewer context without a window.
        /// </summary>
        public bool CreateNoWindow(RvCApi64.IRvEvent eventHandler)
        {
            // A zero handle makes Create skip the render window, so the context exists only for
            // events and callbacks, as the recorder needs.
            return Create(IntPtr.Zero, eventHandler);
        }

        /// <summary>
        /// Builds a new API object and context, attaches the window as a render target when the
        /// handle is non-zero, then sets Created. Any failure is logged and returns false, leaving
        /// Created unchanged.
        /// </summary>
        public bool Create(IntPtr hwnd, RvCApi64.IRvEvent eventHandler)
        {
            // Create remote viewer context here.
            try
            {
                _remoteViewApi = new RvCApi64.RvApiClass();
                // The handler passed here is what later reports session status changes back
                // through SetSessionStatus.
                _remoteViewApi.CreateContext(eventHandler, 0, ref _remoteViewContext);
                if (hwnd != IntPtr.Zero)
                {
                    // The window handle is widened to a 64-bit value for the COM call.
                    _remoteViewContext.AddRenderWindowTarget((ulong)hwnd.ToInt64(), 0);
                }
                Created = true;
                return true;
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                // If CreateContext itself threw, the context can still be null, and the logged
                // description then stays empty.
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
            }
            catch (Exception ex)
            {
                Log.ToolException(ex, "Unable to create remote viewer.");
            }

            return false;
        }

        /// <summary>
        /// Does nothing before Create. Otherwise it stops the session and, even if Stop throws,
        /// releases both COM objects and resets the status to closed and Created to false, so a
        /// later Create starts fresh.
        /// </summary>
        public void Shutdown()
        {
            if (_remoteViewContext == null)
            {
                return;
            }

            try
            {
                this.Stop();
            }
            finally
            {
                // shutdown!
                Marshal.FinalReleaseComObject(_remoteViewContext);
                Marshal.FinalReleaseComObject(_remoteViewApi);
                _remoteViewContext = null;
                _remoteViewApi = null;
                _status = RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED;
                Created = false;
            }
        }

        /// <summary>
        /// Returns false when the base check fails, when the target is not an OrbisTargetModel, or
        /// when a required connection cannot be made; otherwise the action taken depends on the
        /// current session status.
        /// </summary>
        public override bool Play(IConsoleTarget target, bool pauseSeekToEnd = true)
        {
            if (!base.Play(target, pauseSeekToEnd))
            {
                return false;
            }

            OrbisTargetModel orbisTarget = target as OrbisTargetModel;
            if (orbisTarget == null)
            {
                return false;
            }

            try
            {
                // A connection is required only when input is allowed; with RemoteViewOnly set,
                // streaming goes ahead whatever the connection state.
                if (!orbisTarget.IsConnected() && !RemoteViewOnly)
                {
                    // Connect is tried only from the available state; a target in any other state
                    // falls through to the error below.
                    if (orbisTarget.IsAvailable())
                    {
                        orbisTarget.Connect();
                    }

                    if (!orbisTarget.IsConnected())
                    {
                        Log.ToolErrorCtx("OrbisRemoteViewer", "Attempted to start streaming on a target that is not connected and not set to remote view only.");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.ToolExceptionCtx("OrbisRemoteViewer", ex, "Unable to verify if console is connected.");
                return false;
            }

            // Booleans are lowercased here, so True becomes "true" in the URL options.
            Dictionary<string, string> platformOptions = new Dictionary<string, string>
            {
                { "skip_bandwidth_test", this.SkipBandwidthTest.ToString().ToLower() },
                { "adaptive_streaming", this.AdaptiveStreaming.ToString().ToLower() },
            };

            // This option is added only in view-only mode, where (!RemoteViewOnly) is false, so
            // whenever it is present its value is "false".
            if (RemoteViewOnly)
            {
                platformOptions.Add("connect_to_target", (!RemoteViewOnly).ToString().ToLower());
            }

            // The URL combines the host name and these options, so a change to any of them is
            // detected below by comparing it with _currentUrl.
            string uri = RemoteViewerUtils.CreateSceConnectionUrl(Platform.Platform.Orbis, orbisTarget.Target.HostName, platformOptions);

            try
            {
                // From closed the new URL is opened and played. A playing session, or any status
                // not handled below, takes no action, yet Play still applies the volume and
                // returns true.
                if (_status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED)
                {
                    _currentUrl = uri;
                    _remoteViewContext.Open(_currentUrl);
                    _remoteViewContext.Play();
                }
                else if (_status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_PAUSED)
                {
                    // Paused on a different URL: close, ignoring any failure, and reopen. Paused
                    // on the same URL: resume where it stopped.
                    if (uri != _currentUrl)
                    {
                        try
                        {
                            _remoteViewContext.Close();
                        }
                        catch (Exception)
                        {
                        }

                        _currentUrl = uri;
                        _remoteViewContext.Open(_currentUrl);
                        _remoteViewContext.Play();
                    }
                    else
                    {
                        _remoteViewContext.Resume();
                    }
                }
                else if (_status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_READY)
                {
                    // Ready on a different URL stops and closes before reopening. Ready on the
                    // same URL resumes and, when pauseSeekToEnd is true, jumps to the live end.
                    if (uri != _currentUrl)
                    {
                        _currentUrl = uri;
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
                            // Seeking to ulong.MaxValue jumps to the live end after a resume, as
                            // the forward action does.
                            _remoteViewContext.Seek(ulong.MaxValue, 0);
                        }
                    }
                }
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
                return false;
            }

            // Runs after every branch that did not throw, so a newly opened or reopened context
            // picks up the current volume and mute state.
            OnVolumeChanged();
            return true;
        }

        /// <summary>
        /// After pausing, reads the current and end positions so the time scrubber can show them
        /// and seek within the stream.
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
                ulong curTime;
                ulong endTime;
                _remoteViewContext.GetPosition(out curTime, out endTime);

                Seek = curTime;
                NotifyPropertyChanged(nameof(Seek));
                Duration = endTime;
                TimeScrubberVisibility = Visibility.Visible;
                // HasPaused enables the forward action through CanForwardStream.
                HasPaused = true;
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true once the base check passes, even if the context calls fail. Clearing
        /// _currentUrl makes a later Play on a paused or ready status see a different URL and
        /// reopen.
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
                _currentUrl = null;
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
            }

            return true;
        }

        public override bool SaveStream(string filepath)
        {
            if (!base.SaveStream(filepath))
            {
                return false;
            }

            try
            {
                _remoteViewContext.Save("file:///" + filepath);
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
            }

            return true;
        }

        /// <summary>
        /// Only the playing status counts; a paused or ready session is not streaming.
        /// </summary>
        public override bool IsStreaming()
        {
            return _status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_PLAYING;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// The icon shows pause while playing and play otherwise. Requerying the commands makes WPF
        /// re-run CanStream and the other checks that read _status.
        /// </summary>
        public void SetSessionStatus(RvCApi64.SceRvSessionStatus status)
        {
            _status = status;
            PlayPauseIcon = (_status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_PLAYING)
                ? RemoteViewerImages.PauseIcon
                : RemoteViewerImages.PlayIcon;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Clears seeking, jumps to the live end and plays again. HasPaused is then cleared, which
        /// disables this action until the next Pause.
        /// </summary>
        protected override void ForwardStreamAction(object sender)
        {
            this.ResetSeeking();
            try
            {
                _remoteViewContext.Seek(ulong.MaxValue, 0);
                this.Play(SelectedTarget);
                HasPaused = false;
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
            }
        }

        /// <summary>
        /// Saves only when the dialog is confirmed; cancelling or closing it does nothing.
        /// </summary>
        protected override void SaveStreamAction(object sender = null)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "MP4 files (*.MP4)|*.MP4";
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                this.SaveStream(dlg.FileName);
            }
        }

        /// <summary>
        /// True for closed, playing, ready or paused; any other status value disables the streaming
        /// commands.
        /// </summary>
        protected override bool CanStream(object sender = null)
        {
            return _status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED
                || _status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_PLAYING
                || _status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_READY
                || _status == RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_PAUSED;
        }

        protected override bool CanForwardStream(object sender = null)
        {
            return HasPaused && CanStream();
        }

        protected override bool CanStopStream(object sender = null)
        {
            // Stopping is allowed whenever the base allows it, or whenever the session is not
            // closed.
            return base.CanStopStream(sender) || _status != RvCApi64.SceRvSessionStatus.SCE_RV_SESSION_STATUS_CLOSED;
        }

        /// <summary>
        /// Muting sets the context volume to 0 without changing Volume, so unmuting restores the
        /// previous level. Before Create, or after Shutdown, this does nothing.
        /// </summary>
        protected override void OnVolumeChanged()
        {
            try
            {
                if (_remoteViewContext == null)
                {
                    return;
                }

                if (IsMuted)
                {
                    _remoteViewContext.Volume = 0;
                }
                else
                {
                    _remoteViewContext.Volume = Volume;
                }
            }
            catch (COMException ex)
            {
                string errorDescription = string.Empty;
                _remoteViewContext?.GetErrorDescription(ex.ErrorCode, ref errorDescription);
                Log.ToolException(ex, errorDescription);
            }
        }

        protected override void OnSeekChanged()
        {
            try
            {
                // Unlike the other handlers, a failure here logs fixed text rather than the
                // context's error description.
                _remoteViewContext.Seek(this.Seek, 0);
            }
            catch (COMException ex)
            {
                Log.ToolException(ex, "Target seek failed.");
            }
        }

        /// <summary>
        /// Create Target Manager.
        /// </summary>
        private static void CreateTargetManager(ILog log)
        {
            // Without the Target Manager server installed, _tmApi stays null, so GetConsoleTargets
            // returns an empty list.
            if (PlatformSDK.IsOrbisTargetManagerServerInstalled() == false)
            {
                return;
            }

            if (_tmApi == null)
            {
                try
                {
                    _tmApi = new ortmapix64.ORTMAPIClass();
                    // The compatibility check runs right after creation. If it throws a
                    // COMException, the instance is dropped and the next call tries again.
                    _tmApi.CheckCompatibility(21);
                }
                catch (COMException ex)
                {
                    _tmApi = null;
                    log.ToolException(ex, "Unable to create the Orbis Target Manager.");
                }
            }
        }

        /// <summary>
        /// Returns null for a target whose power status is not ON, logging a warning that names it.
        /// It also returns null when reading the target or building the model throws.
        /// </summary>
        private static OrbisTargetModel CreateOrbisTarget(ortmapix64.ITarget target, ILog log)
        {
            try
            {
                // For example, cached name A and host name B give "A (B)".
                string targetName = $"{target.CachedName} ({target.HostName})";
                ortmapix64.ePowerStatus power = target.PowerStatus;
                if (power != ortmapix64.ePowerStatus.ON)
                {
                    log.Warning($"Ignoring PS4 target {targetName} as power status is {power}");
                    return null;
                }

                return new OrbisTargetModel(log, target);
            }
            catch (Exception ex)
            {
                log.ToolExceptionAsWarning(ex, "Exception initializing Orbis target.");
            }

            return null;
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisRemoteViewModel {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
