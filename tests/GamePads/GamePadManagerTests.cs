/*
 * Exercises GamePadManager through TestGamePadManager, and ConsoleRemoteXInput directly, against a
 * ConsoleListener that decodes each 16-byte record. RemoteXInput mode forwards a plugged SCE pad
 * once AllowHostGamePad is set, and clearing it or disposing the manager sends blank records for
 * pad indexes 0 to 3; Custom mode instead calls the OnStart, OnUpdateConsole and OnStop overrides.
 * The class does not derive from PadDeviceTest, so each test plugs its own device and unplugs it
 * in finally, and the "Pad devices" collection keeps these tests from running beside the other pad
 * tests.
 */
using System.Linq;
using LORVIVIO.Editor.Controls.GamePads;
using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
using XInputDevice = LORVIVIO.Interop.Microsoft.XInput.XInputDevice;
using LORVIVIO.Interop.SCE;
using Xunit;

namespace LORVIVIO.Tests.GamePads
{
    [Collection("Pad devices")]
    public class GamePadManagerTests
    {
        // J7 RemoteXInput: a pressed button and a moved stick arrive as RemotePadLayout records;
        // Stop sends the blank records for pads 0 to 3.
        [Fact]
        public void RemoteXInputForwardsThePadAndStopSendsBlankRecords()
        {
            // User 2's DualSense with the left stick at the right end (255), which the record
            // should report as short.MaxValue.
            ScePadDevice device = ScePadDevice.PlugIn(2, ControllerType.DualSense);
            device.LeftX = 255;
            try
            {
                using (ConsoleListener console = new ConsoleListener())
                using (TestGamePadManager manager = new TestGamePadManager(RemoteGamePadMode.LORVIVIO_RemoteXInput, new TestLog()))
                {
                    manager.ConsoleIPAddress = ConsoleListener.Address;
                    manager.ConsolePort = console.Port;
                    manager.GamePads[1].GamePadPortIndex = 2; // the SCE pad of user 2
                    // Setting AllowHostGamePad starts the session; records then arrive without
                    // further calls from the test.
                    manager.AllowHostGamePad = true;
                    device.Buttons = (uint)Buttons.Cross; // only changes are sent

                    var first = console.Receive();
                    // Serial 0, with port 2 in the low two bits.
                    Assert.Equal((0u << 2) | 2, first.IndexAndSerial);
                    Assert.Equal(0x1000, first.Buttons); // XInput A
                    Assert.Equal(short.MaxValue, first.LX);
                    // The stick's Y was not set, so only a value near zero is required.
                    Assert.InRange(first.LY, (short)-200, (short)200);

                    device.Buttons = (uint)Buttons.Circle;
                    var second = console.Receive();
                    // The changed buttons raise the serial to 1.
                    Assert.Equal((1u << 2) | 2, second.IndexAndSerial);
                    Assert.Equal(0x2000, second.Buttons); // XInput B

                    // Clearing AllowHostGamePad ends the session with four blank records, indexes
                    // 0 to 3 at serial 0.
                    manager.AllowHostGamePad = false;
                    var blanks = Enumerable.Range(0, 4).Select(i => console.Receive()).ToArray();
                    Assert.Equal(new uint[] { 0, 1, 2, 3 }, blanks.Select(b => b.IndexAndSerial));
                    Assert.All(blanks, b => Assert.Equal(0, b.Buttons + b.LX + b.LY + b.L));
                }
            }
            finally
            {
                ScePadDevice.Unplug(2);
            }
        }

        // Disposing a running manager ends its session: the blank records for pads 0 to 3.
        [Fact]
        public void DisposeEndsARunningSessionWithBlankRecords()
        {
            using (ConsoleListener console = new ConsoleListener())
            {
                // Not in a using block: the explicit Dispose is the step under test, made while
                // AllowHostGamePad is still set.
                TestGamePadManager manager = new TestGamePadManager(RemoteGamePadMode.LORVIVIO_RemoteXInput, new TestLog());
                manager.ConsoleIPAddress = ConsoleListener.Address;
                manager.ConsolePort = console.Port;
                manager.AllowHostGamePad = true;
                manager.Dispose();
                Assert.Equal(new uint[] { 0, 1, 2, 3 }, Enumerable.Range(0, 4).Select(i => console.Receive().IndexAndSerial));
            }
        }

        // Xbox layouts hold the triggers as 0 to 1023; the record scales them down to a byte.
        [Fact]
        public void XboxTriggersAreScaledDownToAByte()
        {
            XInputDevice device = XInputDevice.PlugIn(1);
            device.RightTrigger = 128;
            try
            {
                XboxGamePad pad = new XboxGamePad(LORVIVIO.Interop.Microsoft.XInput.UserId.User2);
                XboxGamePadLayout layout = new XboxGamePadLayout();
                Assert.True(pad.Connect() && pad.Update(layout));
                using (ConsoleListener console = new ConsoleListener())
                {
                    ConsoleRemoteXInput remote = new ConsoleRemoteXInput(new TestLog());
                    Assert.True(remote.Connect(ConsoleListener.Address, console.Port));
                    Assert.True(remote.UpdateConsoleGamepad(layout));
                    // 128 becomes 513 in the 0 to 1023 layout (128 × 1023 / 255 = 513.5) and 127
                    // in the record (513 × 255 / 1023 = 127.9), consistent with rounding down at
                    // each step.
                    Assert.Equal(127, console.Receive().R);
                    remote.Disconnect();
                }
            }
            finally
            {
                XInputDevice.Unplug(1);
            }
        }

        // J7 Custom mode: OnStart, OnUpdateConsole with the pad's layout, then a blank changed
        // layout once the port's input ends, and OnStop.
        [Fact]
        public void CustomModeHandsTheLayoutsToTheCaller()
        {
            ScePadDevice device = ScePadDevice.PlugIn(3, ControllerType.DualShock4);
            try
            {
                using (TestGamePadManager manager = new TestGamePadManager(RemoteGamePadMode.Custom, new TestLog()))
                {
                    manager.GamePads[2].GamePadPortIndex = 1; // the SCE pad of user 3
                    manager.AllowHostGamePad = true;
                    // In Custom mode, enabling the host pad calls OnStart once, before any layouts
                    // arrive.
                    Assert.Equal(1, manager.Starts);
                    device.Buttons = (uint)Buttons.Triangle;

                    IGamePadLayout[] pass = null;
                    // OnUpdateConsole enqueues a copy of the layout array only when
                    // availableLayouts is above zero; slot 1 matches the pad's port 1.
                    Wait.Until(() => manager.Passes.TryDequeue(out pass));
                    PlayStationGamePadLayout pressed = Assert.IsType<PlayStationGamePadLayout>(pass[1]);
                    Assert.True(pressed.HasInputChangedThisUpdate);
                    Assert.Equal((uint)Buttons.Triangle, pressed.Buttons);
                    Assert.Equal(1u, pressed.PadIndex);

                    device.Buttons = 0;
                    // Releasing Triangle yields a layout flagged as changed, with buttons 0 and
                    // the left stick centred at 128.
                    Wait.Until(() => manager.Passes.TryDequeue(out pass));
                    PlayStationGamePadLayout blank = Assert.IsType<PlayStationGamePadLayout>(pass[1]);
                    Assert.True(blank.HasInputChangedThisUpdate);
                    Assert.Equal(0u, blank.Buttons);
                    Assert.Equal(128, blank.LX);

                    manager.AllowHostGamePad = false;
                    // OnStop runs once when the host pad is turned off.
                    Assert.Equal(1, manager.Stops);
                }
            }
            finally
            {
                ScePadDevice.Unplug(3);
            }
        }

        // The serial counts per pad index and restarts with each connection.
        [Fact]
        public void SerialNumbersCountPerPadAndRestartOnConnect()
        {
            // The pads are built without plugged devices, and Pad.Initialise runs here because
            // this class has no PadDeviceTest constructor to call it.
            Pad.Initialise();
            SceGamePad pad0 = new SceGamePad(UserId.User1) { GamePadPortIndex = 0 };
            SceGamePad pad1 = new SceGamePad(UserId.User1) { GamePadPortIndex = 1 };
            PlayStationGamePadLayout layout0 = new PlayStationGamePadLayout();
            PlayStationGamePadLayout layout1 = new PlayStationGamePadLayout();
            layout0.UpdateFromGamePad(pad0);
            layout1.UpdateFromGamePad(pad1);

            using (ConsoleListener console = new ConsoleListener())
            {
                ConsoleRemoteXInput remote = new ConsoleRemoteXInput(new TestLog());
                // A console address this socket cannot connect to fails and leaves no client behind.
                Assert.False(remote.Connect("::1", console.Port));
                Assert.True(remote.Connect(ConsoleListener.Address, console.Port));
                // Sending ports 0, 1, 0, 0, 1 gives serials 0, 0, 1, 2, 1: each port counts its
                // own records.
                foreach (IGamePadLayout layout in new[] { layout0, layout1, layout0, layout0, layout1 })
                {
                    Assert.True(remote.UpdateConsoleGamepad(layout));
                }
                uint[] sent = Enumerable.Range(0, 5).Select(i => console.Receive().IndexAndSerial).ToArray();
                Assert.Equal(new uint[] { 0 << 2, (0 << 2) | 1, 1 << 2, 2 << 2, (1 << 2) | 1 }, sent);

                remote.Disconnect();
                // Drains the four blank records Disconnect sends before reconnecting.
                Enumerable.Range(0, 4).Select(i => console.Receive()).ToArray();
                Assert.True(remote.Connect(ConsoleListener.Address, console.Port));
                remote.UpdateConsoleGamepad(layout0);
                // After reconnecting, port 0 starts again at serial 0.
                Assert.Equal(0u, console.Receive().IndexAndSerial);
                remote.Disconnect();
            }
            // The pads' GamePad objects are disposed here, as no PadDeviceTest Dispose runs for
            // this class.
            pad0.GamePad.Dispose();
            pad1.GamePad.Dispose();
        }
    }
}
