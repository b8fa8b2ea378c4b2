/*
 * Sends host gamepad state to a console over UDP. Connect binds a client to the local address and
 * port, then points it at the console's address on the same port. UpdateConsoleGamepad turns each
 * host layout into a PadLayoutBase with CreatePadLayout and passes it to the subclass's
 * OnSendPadDataToConsole. SendData gives subclasses a logged write to the connected socket that
 * returns false instead of throwing. Disconnect reports four empty pads, closes the socket and
 * clears the endpoint fields, so Connect can run again afterwards.
 */
using System;
using System.Net;
using System.Net.Sockets;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteInput;

namespace LORVIVIO.Editor.Controls.ConsoleRemoteViewer
{
    /// <summary>
    /// Subclasses decide what each pad packet holds and how it is written, through
    /// OnSendPadDataToConsole.
    /// </summary>
    public abstract class BaseConsoleRemoteInput
    {
        #region Constants

        private const int MAX_CONSOLE_PACKET_BYTES = 128;

        #endregion // Constants

        #region Fields
        protected ILog _log;
        /// <summary>
        /// Non-null exactly while a connection is open; UpdateConsoleGamepad and Disconnect use it
        /// as the "connected" flag.
        /// </summary>
        protected UdpClient _udpClient;
        /// <summary>
        /// Console address and port the socket is connected to; null when no connection is open.
        /// </summary>
        protected IPEndPoint _connectedEndPoint;
        private string _consoleIpAddress;
        private int _consolePort;
        #endregion // Fields

        #region Constructor

        public BaseConsoleRemoteInput(ILog log)
        {
            if (log == null)
            {
                throw new ArgumentNullException(nameof(log));
            }

            _log = log;
        }

        #endregion // Constructor

        #region Internal Functions

        /// <summary>
        /// Returns false and changes nothing for a null or empty console address. Returns true at
        /// once if a client already exists, even when the arguments name another console, so call
        /// Disconnect first to switch. Both ends use one port number: the socket binds
        /// localIpAddress:port and connects to consoleIpAddress:port.
        /// </summary>
        public virtual bool Connect(IPAddress localIpAddress, string consoleIpAddress, int port)
        {
            if (String.IsNullOrEmpty(consoleIpAddress))
            {
                return false;
            }

            if (_udpClient != null)
            {
                return true;
            }

            // Reset these just to get their counters back to zero, no need to check return values.
            PadLayoutBase.ResetUpdateCount();
            MouseLayout.ResetUpdateCount();
            KeyboardLayout.ResetUpdateCount();

            _consoleIpAddress = consoleIpAddress;
            _consolePort = port;
            try
            {
                IPEndPoint localEndPoint = new IPEndPoint(localIpAddress, _consolePort);
                _udpClient = new UdpClient(localEndPoint);
                // Allows sends when the console address is a broadcast address. IPAddress.Parse
                // below throws FormatException on a malformed string, and that exception lands in
                // the catch.
                _udpClient.EnableBroadcast = true;
                _log.MessageCtx("RemoteInput", "Created a UDP client: " + localEndPoint);

                _connectedEndPoint = new IPEndPoint(IPAddress.Parse(_consoleIpAddress), _consolePort);
                // Setting a default remote endpoint on the UDP socket lets SendData call
                // Send(data, length) with no target argument.
                _udpClient.Connect(_connectedEndPoint);
                _log.MessageCtx("RemoteInput", string.Format("Connected UDP client to: {0}:{1}",
                    _consoleIpAddress, _consolePort));

                return true;
            }
            catch (Exception ex)
            {
                // The message names the console endpoint before these fields are cleared, and a
                // socket already bound is closed so its port is free for a later Connect.
                _log.ToolExceptionCtx("RemoteInput", ex, string.Format(
                    "Unable to start UDP connection from: {0}:{1} to {2}:{3}",
                    localIpAddress, port, _consoleIpAddress, _consolePort));
                _udpClient?.Close();
                _udpClient = null;
                _connectedEndPoint = null;
                _consoleIpAddress = null;
                _consolePort = 0;
                return false;
            }
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Returns false when not connected. Otherwise it returns whatever the subclass's send
        /// reports for the converted layout.
        /// </summary>
        public bool UpdateConsoleGamepad(IGamePadLayout gamePadLayout)
        {
            if (_udpClient == null)
            {
                return false;
            }

            PadLayoutBase remoteGamePadLayout = CreatePadLayout(gamePadLayout);
            return OnSendPadDataToConsole(remoteGamePadLayout);
        }

        /// <summary>
        /// Can also run when not connected; in that case only the field reset at the end happens.
        /// </summary>
        public virtual void Disconnect()
        {
            if (_udpClient != null)
            {
                // Send a message specifying the pads are disconnected
                for (int i = 0; i < 4; i++)
                {
                    PadLayoutBase padLayout = new PadLayoutBase();
                    padLayout.SetPadIndexAndSerialNumber((byte)i, 0);
                    if (!OnSendPadDataToConsole(padLayout))
                    {
                        break;
                    }
                }

                _udpClient.Close();
                _udpClient.Dispose();
                _udpClient = null;
            }

            _connectedEndPoint = null;
            _consoleIpAddress = null;
            _consolePort = 0;
        }

        protected abstract bool OnSendPadDataToConsole(PadLayoutBase remotePadLayout);

        #endregion Internal Functions

        #region Network Functions

        /// <summary>
        /// Converts the object to bytes with RemoteViewerUtils.ObjectToByteArray. A conversion
        /// exception is logged and returns false; socket errors are caught by the byte-array
        /// overload.
        /// </summary>
        protected bool SendData(object data)
        {
            try
            {
                return SendData(RemoteViewerUtils.ObjectToByteArray(data));
            }
            catch (Exception e)
            {
                _log.ToolExceptionCtx("RemoteInput", e,
                    string.Format("Unable to send data from UDP client to {0}:{1}.",
                        _consoleIpAddress, _consolePort));

                return false;
            }
        }

        /// <summary>
        /// True only means UdpClient.Send accepted the datagram; UDP gives no delivery
        /// confirmation.
        /// </summary>
        protected bool SendData(byte[] data)
        {
            try
            {
                _udpClient.Send(data, data.Length);
                return true;
            }
            catch (Exception ex)
            {
                _log.ToolException(ex, string.Format("Unable to send data from UDP client to {0}:{1}.",
                    _consoleIpAddress, _consolePort));
                return false;
            }
        }

        #endregion // Network Functions

        #region Methods

        /// <summary>
        /// Default conversion from a host layout; subclasses override it to build a different
        /// PadLayoutBase.
        /// </summary>
        protected virtual PadLayoutBase CreatePadLayout(IGamePadLayout gamePadLayout)
        {
            return PadLayoutBase.GetPad(gamePadLayout);
        }

        #endregion Methods
    }
}
