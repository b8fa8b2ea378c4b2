using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using ortmapix64;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Platform;
using DrawingImageFormat = System.Drawing.Imaging.PixelFormat;

namespace LORVIVIO.Editor.Controls.OrbisRemoteViewer
{
    /// <summary>
    /// Orbis remote viewer target model.
    /// </summary>
    public class OrbisTargetModel : NotifyPropertyChangedBase, IConsoleTarget
    {
        #region Fields
        /// <summary>
        /// Private ILog object that is used to log any exceptions found during setup.
        /// </summary>
        private ILog _log;

        /// <summary>
        /// Private ORTMAPI object that holds this targets api.
        /// </summary>
        private ITarget _target;

        /// <summary>
        /// Private field for <see cref="ConnectionStatus"/> property.
        /// </summary>
        private string _connectionStatus;

        /// <summary>
        /// Codename xpath for Internal Neo consoles.
        /// </summary>
        private const string InternalNeoConsoleCodeName = "duh-d7";
        #endregion

        #region Properties

        /// <summary>
        /// Gets the instance of the ORTMAPI object that holds this targets api.
        /// </summary>
        public ITarget Target
        {
            get { return _target; }
        }

        /// <summary>
        /// Gets a string descriping the connection status for this target.
        /// </summary>
        public string ConnectionStatus
        {
            get { return _connectionStatus; }
            internal set { SetProperty(ref _connectionStatus, value); }
        }

        /// <summary>
        /// Gets the alias for this target.
        /// </summary>
        public string AliasName { get; private set; }

        /// <summary>
        /// Gets the IP address of this Orbis, currently deemed the game address.
        /// </summary>
        public IPAddress IpAddress { get; private set; }

        /// <summary>
        /// Gets the IP address of this Orbis, i.e. any external applications should target this address
        /// for remote stream access or remote input.
        /// </summary>
        public IPAddress DevIpAddress { get; private set; }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        public LORVIVIO.Platform.Platform Platform { get; private set; }
        #endregion

        #region Constructors

        /// <summary>
        /// A programmer constructor that sets the ORTMAPI instance for the target
        /// and sets up this object.
        /// </summary>
        /// <param name="target">ORTMAPI object for this target.</param>
        public OrbisTargetModel(ILog log, ITarget target)
        {
            // Both arguments are required, because SetupData dereferences them immediately.
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            _log = log;
            _target = target;
            // This placeholder is replaced by the cached name in SetupData unless setup fails
            // first.
            AliasName = "Orbis";
            Platform = LORVIVIO.Platform.Platform.Orbis;
            SetupData();
        }
        #endregion

        #region Methods

        public BitmapSource TakeScreenshot()
        {
            if (_target == null)
            {
                return null;
            }

            ScreenShotData data = default(ScreenShotData);
            var result = _target.ScreenShot(eScreenShotMode.SCREEN_SHOT_TV, ref data) as Array;
            if (result == null)
            {
                return null;
            }

            GCHandle handle = GCHandle.Alloc(result, GCHandleType.Pinned);
            try
            {
                IntPtr pointer = Marshal.UnsafeAddrOfPinnedArrayElement(result, 0);
                // The buffer is read as 32-bit pixels with a stride of Width*4. For a 1920x1080
                // capture that is a 7680-byte stride, so the array must hold at least
                // Width*Height*4 bytes.
                var source = new Bitmap((int)data.Width, (int)data.Height, (int)data.Width * 4, DrawingImageFormat.Format32bppRgb, pointer);
                // The array must stay pinned until the conversion finishes, because the Bitmap
                // only wraps the pinned memory.
                var output = RemoteViewerUtils.ConvertBitmapToBitmapSource(source);
                source.Dispose();

                return output;
            }
            finally
            {
                handle.Free();
            }
        }

        public bool GetCurrentProcessInfo(out string processName, out uint processId)
        {
            processName = null;
            processId = 0;
            if (IsConnected() == false)
            {
                return false;
            }

            var result = _target.ProcessInfoSnapshot as object[];
            if (result == null || result.Length == 0)
            {
                return false;
            }

            // Only the first process in the snapshot is reported.
            IProcessInfo process = result[0] as IProcessInfo;
            processName = process.Name;
            processId = process.Id;

            // The method returns true only when that process is suspended; the name and id are
            // filled in regardless.
            return (StopCode)process.StopReason.Code == StopCode.STOP_CODE_SUSPEND;
        }

        public bool IsConnected()
        {
            return (_target.ConnectionState == eConnectionState.CONNECTED);
        }

        public bool IsAvailable()
        {
            return (_target.ConnectionState == eConnectionState.AVAILABLE);
        }

        public void Connect()
        {
            // Connect does nothing unless the target is reported as available, so connecting or
            // already connected targets are left alone.
            if (_target.ConnectionState == eConnectionState.AVAILABLE)
            {
                _target.Connect();
            }
        }

        /// <summary>
        /// Set up target info, differentiates HardwareId based off target type.
        /// </summary>
        private void SetupData()
        {
            // Only COM errors are caught. Others, such as a duplicate key while building the info
            // dictionary, propagate out of the constructor.
            try
            {
                // Identify target.
                this.AliasName = _target.CachedName;

                // Get device and game ip addresses.
                this.RetrieveCoreInfo();

                // Get connection status.
                if (_target.ConnectionState == eConnectionState.CONNECTED)
                {
                    ConnectionStatus = _target.HostName;
                }
                else if (_target.ConnectionState == eConnectionState.CONNECTING)
                {
                    ConnectionStatus = _target.ConnectionInfo;
                }
                else
                {
                    ConnectionStatus = "Available";
                }
            }
            catch (COMException ex)
            {
                _log.ToolException(ex, "Orbis Target: Setup failure.");
            }
        }

        private void RetrieveCoreInfo()
        {
            // Process target info values.
            var dict = ((object[])_target.TargetInfo).Select(x => x as INameValuePair).ToDictionary(x => x.Name, x => x.ValueString);

            // Update Game IP address.
            string addressString;
            IPAddress address;
            if (dict.TryGetValue("GameLanIpAddress", out addressString))
            {
                if (IPAddress.TryParse(addressString, out address))
                {
                    this.IpAddress = address;
                }
            }

            // Update Target Manager IP Address
            if (dict.TryGetValue("IpAddress", out addressString))
            {
                IPAddress devAddress;
                if (IPAddress.TryParse(addressString, out devAddress))
                {
                    this.DevIpAddress = devAddress;
                }
            }
            // Otherwise fall back to the host name.
            else
            {
                IPAddress hostAddress;
                if (IPAddress.TryParse(_target.HostName, out hostAddress))
                {
                    this.DevIpAddress = hostAddress;
                }
            }

            // Determine based on CodeName if aweson platform change.
            var target10 = (ITarget10)_target;
            // A tool type string containing this code name switches the platform; every other
            // target stays Orbis.
            if (target10?.GetToolTypeString()?.ToLower().Contains(InternalNeoConsoleCodeName) == true)
            {
                this.Platform = LORVIVIO.Platform.Platform.PS4DevkitNeo;
            }
        }
        #endregion
    } // LORVIVIO.Editor.Controls.OrbisRemoteViewer.OrbisTargetModel {Class}
} // LORVIVIO.Editor.Controls.OrbisRemoteViewer {Namespace}
