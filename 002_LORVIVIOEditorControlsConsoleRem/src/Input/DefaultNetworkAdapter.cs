/*
 * Finds the host's IPv4 addresses on Ethernet interfaces that are up, sorts them by their text
 * form, and uses the first as the default local address. The default is read once when the adapter
 * is constructed and cannot be changed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input
{
    /// <summary>
    /// Default network adapter for RemoteTargetManager.  
    /// Uses current adapter default ipaddress.
    /// </summary>
    public class DefaultNetworkAdapter : IRemoteConsoleNetworkAdapter
    {
        #region Member Data
        private IPAddress _defaultIpAddress;
        #endregion

        #region Properties

        public IPAddress CurrentIpAddress
        {
            get { return _defaultIpAddress; }
            // Setting always throws; RemoteConsoleNetworkAdapter only reads from this adapter.
            set { throw new System.NotImplementedException("Setting DefaultNetworkAdapter IP address not supported."); }
        }
        #endregion

        #region Constructor
        public DefaultNetworkAdapter()
        {
            _defaultIpAddress = GetDefaultIpAddress();
        }

        public static IPAddress GetDefaultIpAddress()
        {
            // Null when no interface qualifies.
            return GetLocalIpAddresses().FirstOrDefault();
        }

        public static List<IPAddress> GetLocalIpAddresses()
        {
            var addresses =
                from networkInterface in NetworkInterface.GetAllNetworkInterfaces()
                where networkInterface.OperationalStatus == OperationalStatus.Up
                where networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                from x in networkInterface.GetIPProperties().UnicastAddresses
                where x.Address.AddressFamily == AddressFamily.InterNetwork
                select x.Address;
            return addresses.OrderBy(x => x.ToString()).ToList();
        }
        #endregion
    }
}
