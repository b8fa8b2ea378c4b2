using System;
using System.Runtime.InteropServices;
using System.Net;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Base.Logging;
using static LORVIVIO.Editor.Controls.ConsoleRemoteViewer.RemoteViewerUtils;

namespace LORVIVIO.Editor.Controls.ProsperoRemoteViewer
{
    public class ProsperoTargetModel : LORVIVIO.Editor.NotifyPropertyChangedBase, IConsoleTarget
    {
        #region Fields
        private LORVIVIO.Base.Logging.ILog _log;
        private ProsperoTMLib.ITarget _target;
        private string _connectionStatus;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Devkit target interface.
        /// </summary>
        public ProsperoTMLib.ITarget Target { get { return _target; } }

        /// <summary>
        /// Gets the connection status for the target (either connected remote app or owner name).
        /// </summary>
        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            internal set { SetProperty(ref _connectionStatus, value); }
        }

        /// <summary>
        /// Gets the alias name.
        /// </summary>
        public string AliasName { get; private set; }

        /// <summary>
        /// Gets the game LAN address of the target.
        /// </summary>
        public IPAddress IpAddress { get; private set; }

        public IPAddress DevIpAddress { get; private set; }

        /// <summary>
        /// Gets the platform for this target.  Used to browse for remote files.
        /// </summary>
        public LORVIVIO.Platform.Platform Platform
        {
            get { return LORVIVIO.Platform.Platform.Prospero; }
        }

        #endregion Properties

        #region Constructor
        public ProsperoTargetModel(ILog log, ProsperoTMLib.ITarget target)
        {
            // Store our params.
            if (log == null)
                throw (new ArgumentNullException("log"));
            if (target == null)
                throw (new ArgumentNullException("target"));

            this._log = log;
            this._target = target;

            // Default name, kept if setup fails before the name is read.
            this.AliasName = "Prospero";

            // Populate the dynamic data.
            SetupData();
        }
        #endregion // Constructor

        #region Conversion Methods
        /// <summary>
        /// Take a screenshot of the console and return it as a BitmapSource.
        /// </summary>
        public BitmapSource TakeScreenshot()
        {
            if (_target != null)
            {

                // See the comment under "JPEG XR Forward/Backward Compatibility" in the Prospero TM Devkit API Guide
                // for notes on compatibility changes we've needed to make in order to create this uncompress this data.
                byte[] screenshot = _target.GetSystemControlInterface().ScreenShotJxr(ProsperoTMLib.eScreenShotMode.SCREEN_SHOT_MODE_AUTO, ProsperoTMLib.eScreenShotFlags.SCREEN_SHOT_FLAG_JPEG_XR_LOSSLESS);
                if (screenshot != null)
                {
                    using (Stream stream = new MemoryStream(screenshot))
                    {
                        // The payload was requested as lossless JPEG XR, which WPF reads with
                        // WmpBitmapDecoder; only the first frame is used.
                        WmpBitmapDecoder decoder = new WmpBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        BitmapFrame bitmapFrame = decoder.Frames[0];
                        // Freezing makes the frame read-only so it can be used from threads other
                        // than the one that decoded it.
                        bitmapFrame.Freeze();
                        // Converts to a bitmap and back so the returned image no longer depends on
                        // the stream, which is disposed when this block ends.
                        return RemoteViewerUtils.ConvertBitmapToBitmapSource(RemoteViewerUtils.ConvertBitmapSourceToBitmap(bitmapFrame));
                    }
                }
            }
            // Also reached when the kit returns no screenshot data; callers must handle null.
            return null;
        }
        #endregion // Conversion Methods

        #region Methods
        /// <summary>
        /// Return the name of the current process.
        /// </summary>
        public bool GetCurrentProcessInfo(out string processName, out UInt32 processId)
        {
            processName = null;
            processId = 0;

            // The process list is read only once at least an observer connection exists.
            if (this.IsConnected())
            {
                ProsperoTMLib.IProcessInfoCollection processes = _target.GetDebuggingInterface().GetProcessList(null);

                // The out values stay null and 0 when there is no process; a found but stopped
                // process fills them and still returns false.
                if (processes != null && processes.Count > 0)
                {
                    // The first process in the list is taken as the game process.
                    ProsperoTMLib.IProcessInfo process = processes[0];

                    processName = process.Name;
                    processId = process.ProcessId;

                    // The game process is considered valid if the stop reason is none (process is alive and well)
                    return (process.StopReason.Code == 0u);
                }
            }

            return false;
        }

        /// <summary>
        /// Is this target connected?
        /// </summary>
        public bool IsConnected()
        {
            // Relies on the enum order: observer and every state ranked above it count as
            // connected.
            return (_target.ConnectionInfo.ConnectionState >= ProsperoTMLib.eConnectionState.CONNECTION_STATE_OBSERVER);
        }

        /// <summary>
        /// Is this target free (available to any user)?
        /// </summary>
        public bool IsAvailable()
        {
            return (_target.ConnectionInfo.Availability == ProsperoTMLib.eAvailability.AVAILABILITY_AVAILABLE);
        }

        /// <summary>
        /// Is remote viewing allowed on this target?
        /// </summary>
        public bool IsRemoteViewAllowed()
        {
            // Uses the same ordered comparison with the lowest state as the bound.
            return (_target.ConnectionInfo.ConnectionState >= ProsperoTMLib.eConnectionState.CONNECTION_STATE_NONE);
        }

        /// <summary>
        /// Connect to this target as an owner.
        /// </summary>
        public void Connect(bool force)
        {
            _target.RequestConnection(ProsperoTMLib.eConnectionLevel.CONNECTION_LEVEL_OWNER, force);
        }

        /// <summary>
        /// Connect to this target as an observer.
        /// </summary>
        public void ConnectAsObserver(bool force)
        {
            _target.RequestConnection(ProsperoTMLib.eConnectionLevel.CONNECTION_LEVEL_OBSERVER, force);
        }

        /// <summary>
        /// Disconnect from this target.
        /// </summary>
        public void Disconnect(bool force)
        {
            // The force argument is ignored; disconnects are never forced.
            _target.RequestConnection(ProsperoTMLib.eConnectionLevel.CONNECTION_LEVEL_NONE, false);
        }
        #endregion // Methods

        #region Private Methods
        /// <summary>
        /// Set up any data that is expensive to query.
        /// </summary>
        private void SetupData()
        {
            bool disconnect = false;
            try
            {
                // To get fresh attributes we must check availability.
                disconnect = this.IsAvailable() || _target.Attributes.Stale;
                // Connects as observer only when the kit is free or its cached attributes are
                // stale, and the same flag decides the disconnect at the end, so a connection held
                // before this call stays open.
                if (disconnect)
                {
                    this.ConnectAsObserver(false);
                }

                // Falls back to the host name when the kit has no name, so AliasName keeps its
                // "Prospero" default only if setup fails first.
                if (!string.IsNullOrEmpty(_target.Attributes.DevkitName))
                {
                    this.AliasName = _target.Attributes.DevkitName;
                }
                else
                {
                    this.AliasName = _target.HostName;
                }

                UInt32 address = _target.GetSystemControlInterface().TargetInfo.GameLanIpAddress.IPv4;
                this.IpAddress = new IPAddress(address);

                UInt32 devAddress = _target.GetDevLanSettings().Address.IPv4;
                this.DevIpAddress = new IPAddress(devAddress);

                // Get our connection status.
                if (_target.ConnectionInfo.ConnectionState == ProsperoTMLib.eConnectionState.CONNECTION_STATE_OWNER_HOST_TOOL)
                {
                    this.ConnectionStatus = _target.HostName;
                }
                else if (_target.ConnectionInfo.Availability == ProsperoTMLib.eAvailability.AVAILABILITY_INUSE)
                {
                    this.ConnectionStatus = _target.ConnectionInfo.CurrentOwner;
                }
                else
                {
                    this.ConnectionStatus = "Available";
                }

                // We can disconnect now as we've got all our static data.
                if (disconnect)
                {
                    // Only undoes the observer connection opened above; a failure before this
                    // point disconnects in the catch below.
                    this.Disconnect(false);
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                _log.ToolException(ex, "Prospero Target: Setup failure.");
                if (disconnect)
                {
                    this.Disconnect(false);
                }
                return;
            }
        }
        #endregion // Private Methods
    } // ProsperoTargetModel
} // LORVIVIO.Editor.Controls.ProsperoRemoteViewer namespace
