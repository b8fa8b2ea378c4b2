using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LORVIVIO.Base.Logging;
using LORVIVIO.Editor.Controls.GamePads;
using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
using Xunit;

namespace LORVIVIO.Tests.GamePads
{
    /// <summary>
    /// Tests that plug in the stand-in pad devices (one per user id, process-wide) run one at a time.
    /// </summary>
    [CollectionDefinition("Pad devices", DisableParallelization = true)]
    public class PadDevicesCollection
    {
    }

    /// <summary>
    /// The caller's part: the editor's GamePadManager subclass, recording what Custom mode hands it.
    /// </summary>
    public class TestGamePadManager : GamePadManager
    {
        public int Starts, Stops;
        public readonly ConcurrentQueue<IGamePadLayout[]> Passes = new ConcurrentQueue<IGamePadLayout[]>();

        public TestGamePadManager(RemoteGamePadMode mode, ILog log) : base(mode, log)
        {
        }

        protected override void OnStart() => Starts++;
        protected override void OnStop() => Stops++;
        protected override IGamePadLayout GetGamePadLayout() => new PlayStationGamePadLayout();

        protected override void OnUpdateConsole(IGamePadLayout[] gamePadLayouts, uint availableLayouts)
        {
            if (availableLayouts > 0)
            {
                Passes.Enqueue((IGamePadLayout[])gamePadLayouts.Clone());
            }
        }
    }

    /// <summary>
    /// A console stand-in: a UDP listener on 127.0.0.2 (the library binds its own socket to this
    /// host's first IPv4 address on the console's port).
    /// </summary>
    public sealed class ConsoleListener : IDisposable
    {
        public const string Address = "127.0.0.2";
        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Address), 0));

        public int Port => ((IPEndPoint)_udp.Client.LocalEndPoint).Port;

        /// <summary>The next 16-byte record: index and serial, buttons, triggers, four stick axes.</summary>
        public (uint IndexAndSerial, ushort Buttons, byte L, byte R, short LX, short LY, short RX, short RY) Receive()
        {
            _udp.Client.ReceiveTimeout = 5000;
            IPEndPoint from = null;
            byte[] d = _udp.Receive(ref from);
            Assert.Equal(16, d.Length);
            return (BitConverter.ToUInt32(d, 0), BitConverter.ToUInt16(d, 4), d[6], d[7],
                BitConverter.ToInt16(d, 8), BitConverter.ToInt16(d, 10), BitConverter.ToInt16(d, 12), BitConverter.ToInt16(d, 14));
        }

        public void Dispose() => _udp.Dispose();
    }

    public static class Wait
    {
        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(10);
            }
        }
    }
}
