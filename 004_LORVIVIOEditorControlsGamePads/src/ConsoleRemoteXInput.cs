/*
 * Sends pad state to a console over UDP as fixed 16-byte packets. Connect binds a UdpClient to the
 * first IPv4 address of this host and connects it to the console address. UpdateConsoleGamepad
 * turns a layout into a RemotePadLayout and sends it. Disconnect sends a zeroed packet for pad
 * indices 0 to 3 and then closes the socket. A null _udpClient means not connected; in that state
 * UpdateConsoleGamepad sends nothing. Connect has to run before any update, and Disconnect has to
 * run before a Connect to another address can take effect.
 */
namespace LORVIVIO.Editor.Controls.GamePads
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using LORVIVIO.Base.Logging;
    using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;

    /// <summary>
    /// 
    /// </summary>
    public class ConsoleRemoteXInput
    {
        #region Private Members
		/// <summary>
		/// 
		/// </summary>
		private ILog _log;

        /// <summary>
        /// 
        /// </summary>
        private UdpClient _udpClient;

        /// <summary>
        /// 
        /// </summary>
        private string _consoleIpAddress;

        /// <summary>
        /// 
        /// </summary>
        private int _consolePort;
        #endregion // Private Members

        #region Constructor(s)
        /// <summary>
        /// ConsoleRemoteXInput constructor.
        /// </summary>
        /// <param name="log"></param>
        public ConsoleRemoteXInput(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            _log = log;
        }
        #endregion // Constructor(s)

        #region Public Functions
		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public bool Connect(string ipAddress, int port)
        {
            if (String.IsNullOrEmpty(ipAddress))
            {
                return false;
            }

            // An open client is reused as it is, even when ipAddress or port differ from the
            // stored values, so switching to a new target needs Disconnect first.
            if (_udpClient != null)
            {
                return true;
            }

            // Serial numbers restart at zero for every pad on each new connection, so the first
            // packet sent for each pad carries serial 0.
            RemotePadLayout.ResetPadSerialNumbers();

            // The port is stored before GetLocalIPEndPoint runs because that method binds the
            // local socket to the same port number.
            _consoleIpAddress = ipAddress;
            _consolePort = port;

            try
            {
                IPEndPoint localEndPoint = GetLocalIPEndPoint();
                if (localEndPoint == null)
                {
                    _log.ToolError("Unable to get local endpoint.");
                    return false;
                }

                // Binding can throw if the port is in use, and connecting if the address does not
                // resolve; the catch below turns that into a false return and leaves _udpClient null.
                _udpClient = new UdpClient(localEndPoint);
                _udpClient.Connect(_consoleIpAddress, _consolePort);
            }
            catch (Exception e)
            {
                _log.ToolException(e, String.Format("Unable to start UDP client to {0}:{1}.", ipAddress, port));
                // Close releases a socket that was bound before Connect threw; the null check
                // covers a failure during binding, when no client exists yet.
                _udpClient?.Close();
                _udpClient = null;
                return false;
            }
			
			return true;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="gamePadLayout"></param>
		/// <returns></returns>
		public bool UpdateConsoleGamepad(IGamePadLayout gamePadLayout)
        {
            // Returns false without building a packet while no connection is open.
            if (_udpClient == null)
            {
                return false;
            }

            // GetRemotePadLayout throws NotSupportedException for layout types it does not handle.
            // That call sits outside the try in SendRemoteGamePad, so the exception reaches the
            // caller.
            RemotePadLayout remotePad = RemotePadLayout.GetRemotePadLayout(gamePadLayout);
            return SendRemoteGamePad(remotePad);
        }

        /// <summary>
        /// 
        /// </summary>
        public void Disconnect()
        {
            if (_udpClient != null)
            {
                // Send a disconnect to the console for every possible pad index
                for (int i = 0; i < 4; i++)
                {
                    // Each packet has serial 0 and every button, trigger and stick field at zero.
                    // For example, index 2 gives PadIndexAndSerialNumber = (0 << 2) | 2 = 2.
                    RemotePadLayout remotePad = new RemotePadLayout();
                    remotePad.SetPadIndexAndSerialNumber((byte)i, 0);

                    // The first failed send ends the loop, so later indices get no packet, but the
                    // socket below is closed either way.
                    if (!SendRemoteGamePad(remotePad))
                    {
                        break;
                    }
                }

                _udpClient.Close();
                _udpClient.Dispose();
                _udpClient = null;
            }

            // Address and port are cleared even when no client was open.
            _consoleIpAddress = null;
            _consolePort = 0;
        }
        #endregion // Public Functions

        #region Private Functions
        /// <summary>
        /// 
        /// </summary>
        /// <param name="remotePad"></param>
        /// <returns></returns>
        private bool SendRemoteGamePad(RemotePadLayout remotePad)
        {
            try
            {
                byte[] rawData = RemotePadToByteArray(remotePad);
                // A connected UdpClient needs no endpoint here and sends to the address given in
                // Connect. Any exception is logged and turned into false.
                _udpClient.Send(rawData, rawData.Length);
                return true;
            }
            catch (Exception e)
            {
                _log.ToolException(e, String.Format("Unable to send data from UDP client to {0}:{1}.", _consoleIpAddress, _consolePort));
                return false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="remotePad"></param>
        /// <returns></returns>
        private byte[] RemotePadToByteArray(RemotePadLayout remotePad)
        {
            // StructLayout Size = 16 fixes the size: 4 bytes (PadIndexAndSerialNumber) + 2
            // (Buttons) + 1 + 1 (triggers) + 4 × 2 (sticks) = 16 bytes.
            int size = Marshal.SizeOf(remotePad);
            byte[] arr = new byte[size];

            IntPtr ptr = Marshal.AllocHGlobal(size);
            // The fields go into unmanaged memory in declaration order with the machine's native
            // byte order, then are copied back into the managed array that is sent.
            Marshal.StructureToPtr(remotePad, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private IPEndPoint GetLocalIPEndPoint()
        {
            // Uses the first IPv4 address in this host's DNS entry and passes over IPv6 entries.
            // Returns null when there is no IPv4 address, and Connect then fails.
            var host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    // The local port equals the console port, so with GamePadManager's default
                    // both ends use 27123.
                    return new IPEndPoint(ip, _consolePort);
                }
            }

            return null;
        }
        #endregion // Private Functions
    }
} // LORVIVIO.Editor.Controls.GamePads
