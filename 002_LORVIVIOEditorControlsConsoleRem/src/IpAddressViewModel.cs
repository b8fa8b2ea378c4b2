using System.Net;
using System.Net.NetworkInformation;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// One entry of the local address picker: the address and the name of its adapter.
    /// </summary>
    public class IpAddressViewModel
    {
        #region Properties
        public IPAddress IpAddress { get; }

        public string AdapterName { get; }
        #endregion

        #region Constructor
        public IpAddressViewModel(IPAddress ipAddress, NetworkInterface networkInterface)
        {
            IpAddress = ipAddress;
            AdapterName = networkInterface?.Name;
        }
        #endregion

        public override string ToString()
        {
            return string.Format("{0} ({1})", IpAddress, AdapterName);
        }
    }
}
