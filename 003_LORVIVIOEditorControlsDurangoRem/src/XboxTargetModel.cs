using LORVIVIO.Interop.Microsoft.Xbox.XTF;
using System;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer;
using LORVIVIO.Platform;
using DrawingPixelFormat = System.Drawing.Imaging.PixelFormat;

namespace LORVIVIO.Editor.Controls.DurangoRemoteViewer
{
    /// <summary>
    /// Represents an Xbox target device that can be connected to for remote
    /// viewing of the game.
    /// </summary>
    public class XboxTargetModel : IConsoleTarget
    {
        #region Properties
        /// <summary>
        /// Gets the alias applied to this Xbox.
        /// </summary>
        public string AliasName { get; private set; }

        /// <summary>
        /// Gets the IP address for this Xbox target.
        /// </summary>
        public IPAddress IpAddress { get; private set; }
        
        /// <summary>
        /// Gets the DevKit IP address for this Xbox target.
        /// </summary>
        public IPAddress DevIpAddress { get; private set; }

        /// <summary>
        /// Which platform this target represents.
        /// </summary>
        public LORVIVIO.Platform.Platform Platform { get; private set; }

        /// <summary>
        /// Gets the console IP address for this Xbox target.
        /// </summary>
        public IPAddress ConsoleIpAddress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this Xbox target is the default console
        /// target.
        /// </summary>
        public bool IsDefault { get; private set; }
        #endregion

        #region Private Members
        /// <summary>
        /// The private console data.
        /// </summary>
        private readonly XboxConsoleData _consoleData;

        /// <summary>
        /// This is the console code name for scorpio in the internal build of
        /// everything wherein the dev kits are EX.
        /// </summary>
        private const string InternalScorpioConsoleCodeName = "Chuckwalla";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="XboxTargetModel"/> class.
        /// </summary>
        /// <param name="consoleData">
        /// The console data object that represents the actual device.
        /// </param>
        /// <param name="isDefault">
        /// A value indicating whether the device is the default target.
        /// </param>
        public XboxTargetModel(XboxConsoleData consoleData, bool isDefault)
        {
            if (consoleData == null)
            {
                throw new ArgumentNullException("consoleData");
            }
            _consoleData = consoleData;

            // An address that cannot be parsed leaves IpAddress null; all such targets then share
            // one entry when duplicates are removed by address.
            IPAddress.TryParse(_consoleData.GameIPAddress, out IPAddress ipAddress);
            IpAddress = ipAddress;
            IsDefault = isDefault;

            // Prior to setup all the devkits are dev kit base model.  If setup is performed
            // we can then see if the platform is actually scorpio.
            this.Platform = LORVIVIO.Platform.Platform.XboxOne;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Retrieves the information about the current xbox target.
        /// </summary>
        /// <returns>
        /// The response value.
        /// </returns>
        public bool Setup()
        {
            if (_consoleData == null)
            {
                return false;
            }

            // When the info request fails, AliasName and the addresses stay unset, and the missing
            // dev IP address removes the target from the returned list.
            if (!_consoleData.RequestInfo())
            {
                return false;
            }

            AliasName = _consoleData.HostName;

            // A tools address that cannot be parsed throws here; the parallel setup loop catches
            // this and logs it as a warning.
            if (!IPAddress.TryParse(_consoleData.ToolsIPAddress, out IPAddress toolsIp))
            {
                throw new ArgumentNullException("toolsIp");
            }
            DevIpAddress = toolsIp;

            if (!IPAddress.TryParse(_consoleData.ConsoleIPAddress, out IPAddress consoleIp))
            {
                throw new ArgumentNullException("consoleIp");
            }
            ConsoleIpAddress = consoleIp;

            // A null console type leaves the platform as XboxOne.
            if (_consoleData.ConsoleType?.Equals(InternalScorpioConsoleCodeName, StringComparison.OrdinalIgnoreCase) ?? false)
            {
                this.Platform = LORVIVIO.Platform.Platform.XboxSeriesX;
            }
            
            return true;
        }

        /// <summary>
        /// Takes a screenshot of this Xbox through its tools interface.
        /// </summary>
        /// <returns>
        /// The screenshot, or null when the console gave none.
        /// </returns>
        public BitmapSource TakeScreenshot()
        {
            if (!_consoleData.CaptureScreenshot(out uint width, out uint height, out byte[] pixels))
            {
                return null;
            }

            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                // The pixels are 32-bit rows of Width*4 bytes. The Bitmap only wraps the pinned
                // array, so it stays pinned until the conversion has copied it.
                using (var source = new Bitmap((int)width, (int)height, (int)width * 4, DrawingPixelFormat.Format32bppRgb, handle.AddrOfPinnedObject()))
                {
                    return RemoteViewerUtils.ConvertBitmapToBitmapSource(source);
                }
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Retrieves the name and id of the title process running on this Xbox through its tools
        /// interface.
        /// </summary>
        /// <returns>
        /// True when a title process is running; otherwise, false.
        /// </returns>
        public bool GetCurrentProcessInfo(out string processName, out uint processId)
        {
            return _consoleData.GetRunningProcess(out processName, out processId);
        }
        #endregion
    } // LORVIVIO.Editor.Controls.DurangoRemoteViewer.XboxTargetModel {Class}
} // LORVIVIO.Editor.Controls.DurangoRemoteViewer {Namespace}
