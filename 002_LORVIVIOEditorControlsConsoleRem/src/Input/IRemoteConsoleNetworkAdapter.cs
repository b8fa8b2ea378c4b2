/*
 * Gets and sets a local IP address; each implementation decides whether a set is accepted.
 */
using System.Net;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// RemoteConsoleNetworkAdapter interface.
    /// </summary>
    public interface IRemoteConsoleNetworkAdapter
    {
        IPAddress CurrentIpAddress { get; set; }
    }
}
