using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Interop.Microsoft.XInput;
using LORVIVIO.Interop.SCE;
using Xunit;
using SceUserId = LORVIVIO.Interop.SCE.UserId;
using XUserId = LORVIVIO.Interop.Microsoft.XInput.UserId;

namespace LORVIVIO.Tests.ConsoleRemote
{
    /// <summary>
    /// The console end of a remote input link: a UDP socket on 127.0.0.1. The code under test binds
    /// 127.0.0.2 on the same port number.
    /// </summary>
    internal sealed class TestConsole : IDisposable
    {
        public static readonly IPAddress CodeAddress = IPAddress.Parse("127.0.0.2");
        public readonly UdpClient Socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public int Port => ((IPEndPoint)Socket.Client.LocalEndPoint).Port;

        /// <summary>The next datagram, or null when none comes within the time.</summary>
        public byte[] Receive(int timeoutMs = 2000)
        {
            Socket.Client.ReceiveTimeout = timeoutMs;
            IPEndPoint from = null;
            try { return Socket.Receive(ref from); }
            catch (SocketException) { return null; }
        }

        public void Send(params byte[][] datagrams)
        {
            foreach (byte[] datagram in datagrams)
            {
                Socket.Send(datagram, datagram.Length, new IPEndPoint(CodeAddress, Port));
            }
        }

        /// <summary>
        /// Calls Update until the link has logged the given number of received datagrams.
        /// </summary>
        public static void UpdateUntilReceived(ConsoleRemoteInput input, TestLog log, int count)
        {
            for (int i = 0; i < 200 && log.Lines.Count(l => l.Contains("Received")) < count; i++)
            {
                input.Update();
                Thread.Sleep(5);
            }
        }

        /// <summary>A RemoteOutput header: version, size 8, type Pad, payload size.</summary>
        public static byte[] Header(ushort version, int size)
        {
            return new byte[] { (byte)version, 0, 8, 0, 1, (byte)size, (byte)(size >> 8), 0 };
        }

        /// <summary>
        /// A RemoteOutput pad (V0: 14 bytes; V1 adds the 11 trigger effect bytes): pad index in the
        /// top two bits, motors, light bar (r, g, b, update, reset, reserved), trigger effects.
        /// </summary>
        public static byte[] OutputPad(uint port, ushort left, ushort right, byte[] lightbar, byte[] triggerEffects = null)
        {
            byte[] pad = new byte[14 + (triggerEffects?.Length ?? 0)];
            BitConverter.GetBytes(port << 30 | 5u).CopyTo(pad, 0);
            BitConverter.GetBytes(left).CopyTo(pad, 4);
            BitConverter.GetBytes(right).CopyTo(pad, 6);
            lightbar.CopyTo(pad, 8);
            triggerEffects?.CopyTo(pad, 14);
            return pad;
        }

        public void Dispose()
        {
            Socket.Close();
        }
    }

    /// <summary>
    /// Base of the 002 test classes: plugs stand-in pads in and unplugs them all afterwards.
    /// </summary>
    [Collection("Pad devices")]
    public abstract class PadDeviceTest : IDisposable
    {
        protected readonly TestLog Log = new TestLog();

        protected PadDeviceTest()
        {
            LORVIVIO.Interop.SCE.Pad.Initialise();
        }

        internal static SceGamePad PlugSce(SceUserId id, ControllerType type, uint port, out ScePadDevice device)
        {
            device = ScePadDevice.PlugIn((int)id, type);
            SceGamePad pad = new SceGamePad(id) { GamePadPortIndex = port };
            pad.Connect();
            return pad;
        }

        internal static XboxGamePad PlugXbox(XUserId id, uint port, out XInputDevice device)
        {
            device = XInputDevice.PlugIn((uint)id);
            return new XboxGamePad(id) { GamePadPortIndex = port };
        }

        public void Dispose()
        {
            foreach (SceUserId id in Enum.GetValues(typeof(SceUserId)))
            {
                ScePadDevice.Unplug((int)id);
            }
            foreach (XUserId id in Enum.GetValues(typeof(XUserId)))
            {
                XInputDevice.Unplug((uint)id);
            }
        }
    }
}
