using LORVIVIO.Platform;
using System.Net;
using System.Windows.Media.Imaging;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// Interface for IConsoleTarget.
    /// 
    /// Used to provide access to underlying console target functions.
    /// Read-only view of a console target used by the viewer.
    /// </summary>
    public interface IConsoleTarget
    {
        #region Properties

        string AliasName { get; }
        IPAddress IpAddress { get; }
        IPAddress DevIpAddress { get; }
        LORVIVIO.Platform.Platform Platform { get; }

        BitmapSource TakeScreenshot();
        bool GetCurrentProcessInfo(out string processName, out uint processId);
        #endregion
    }
}
