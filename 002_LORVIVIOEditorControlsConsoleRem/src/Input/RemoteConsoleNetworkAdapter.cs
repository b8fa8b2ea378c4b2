/*
 * Combines a user-chosen local address with the machine default. Reads return the user-config
 * adapter's address when it holds one, and otherwise the first qualifying local Ethernet IPv4
 * address. Writes go only to the user-config adapter, which keeps a value only if it is a local
 * Ethernet IPv4 address other than that default. Setting the default address, an unknown one, or
 * null therefore makes reads fall back to the default.
 */
using System.Net;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Public facing remote console network adapter.
    /// </summary>
    public class RemoteConsoleNetworkAdapter : IRemoteConsoleNetworkAdapter
    {
        #region Member Data
        private IRemoteConsoleNetworkAdapter _defaultNetworkAdapter;
        private IRemoteConsoleNetworkAdapter _userConfigNetworkAdapter;
        #endregion

        #region Properties
        public IPAddress CurrentIpAddress
        {
            get { return GetIpAddress(); }
            set { SetIpAddress(value); }
        }
        #endregion

        #region Constructor
        public RemoteConsoleNetworkAdapter()
        {
            _defaultNetworkAdapter = new DefaultNetworkAdapter();
            _userConfigNetworkAdapter = new UserConfigNetworkAdapter();
        }
        #endregion

        #region Private Functions
        private IPAddress GetIpAddress()
        {
            if (_userConfigNetworkAdapter.CurrentIpAddress != null)
            {
                return _userConfigNetworkAdapter.CurrentIpAddress;
            }
            
            return _defaultNetworkAdapter.CurrentIpAddress;
        }

        /// <summary>
        /// The default adapter is never written, since its setter throws.
        /// </summary>
        private void SetIpAddress(IPAddress ipAddress)
        {
            _userConfigNetworkAdapter.CurrentIpAddress = ipAddress;
        }
        #endregion
    }
}
