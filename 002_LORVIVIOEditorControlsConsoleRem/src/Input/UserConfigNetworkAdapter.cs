using System.Net;
using System.Linq;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Config Network Adapter.
    /// Sets CurrentIpAddress if valid.
    /// </summary>
    public class UserConfigNetworkAdapter : IRemoteConsoleNetworkAdapter
    {
        private IPAddress _currentIpAddress;

        #region Member Data
        public IPAddress CurrentIpAddress
        {
            get { return _currentIpAddress; }
            set { SetCurrentIpAddress(value); }
        }
        #endregion

        #region Constructor
        public UserConfigNetworkAdapter()
        {

        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Any new value first clears the address; it stays null unless the value is a local
        /// Ethernet IPv4 address other than the default. Storing null for the default lets
        /// GetIpAddress fall back to the default.
        /// </summary>
        private void SetCurrentIpAddress(IPAddress ipAddress)
        {
            if (_currentIpAddress?.Equals(ipAddress) == true)
            {
                // No changes made, do nothing.
                return;
            }

            _currentIpAddress = null;
            if (ipAddress == null)
            {
                return;
            }

            // Validate Ip Address exists as ethernet device.
            if (!ValidateIpAddress(ipAddress))
            {
                return;
            }

            // We do not need to set ip address if it is our default machine address.
            if (DefaultNetworkAdapter.GetDefaultIpAddress().Equals(ipAddress))
            {
                return;
            }

            _currentIpAddress = ipAddress;
        }

        private static bool ValidateIpAddress(IPAddress ipAddress)
        {
            return DefaultNetworkAdapter.GetLocalIpAddresses().Any(i => i.Equals(ipAddress));
        }
        #endregion
    }
}
