using System;
using System.Collections.Generic;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.GamePads;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Input;
using LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures;
using LORVIVIO.Interop.SCE;
using Xunit;
using RemoteOutput = LORVIVIO.Editor.Controls.ConsoleRemoteViewer.Structures.RemoteOutput;
using SceUserId = LORVIVIO.Interop.SCE.UserId;
using XUserId = LORVIVIO.Interop.Microsoft.XInput.UserId;

namespace LORVIVIO.Tests.ConsoleRemote
{
    public class RemoteInputLinkTests : PadDeviceTest
    {
        /// <summary>
        /// Fields are read in machine byte order with BitConverter, the same order OutputPad writes
        /// them in.
        /// </summary>
        private static ushort U16(byte[] b, int at) => BitConverter.ToUInt16(b, at);
        private static short S16(byte[] b, int at) => BitConverter.ToInt16(b, at);
        private static uint U32(byte[] b, int at) => BitConverter.ToUInt32(b, at);

        [Fact]
        public void J1_RemoteXInputSendsPadRecordsThenBlankRecordsOnDisconnect()
        {
            // Port 1 sits in the low two bits of the record's first uint and the serial above
            // them, so the first record reads 0 << 2 | 1.
            XboxGamePad xbox = PlugXbox(XUserId.User2, 1, out var xinput);
            xinput.Buttons = (ushort)(XboxButton.A | XboxButton.DpadUp);
            xinput.LeftTrigger = 255;
            xinput.SetLeftThumb(1000, -2000);
            XboxGamePadLayout xboxLayout = new XboxGamePadLayout();
            Assert.True(xbox.Update(xboxLayout));

            SceGamePad sce = PlugSce(SceUserId.User3, ControllerType.DualShock4, 2, out var device);
            device.Buttons = (uint)(Buttons.Cross | Buttons.Options);
            device.LeftX = 255;
            device.LeftY = 0;
            device.L2 = 200;
            PlayStationGamePadLayout psLayout = new PlayStationGamePadLayout();
            Assert.True(sce.Update(psLayout));

            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteXInput link = new ConsoleRemoteXInput(Log);
                Assert.True(link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port));

                Assert.True(link.UpdateConsoleGamepad(xboxLayout));
                byte[] record = console.Receive();
                // An XInput record is 16 bytes: index and serial, buttons at 4, the trigger bytes
                // at 6 and 7, then four signed stick axes from 8.
                Assert.Equal(16, record.Length);
                Assert.Equal(0u << 2 | 1u, U32(record, 0));
                // 0x1001 is XInput A (0x1000) plus DPad up (0x0001).
                Assert.Equal(0x1001, U16(record, 4));
                // The raw 255 became 1023 in the layout and comes back as 255 in the record's
                // byte.
                Assert.Equal(255, record[6]);
                Assert.Equal(new short[] { 1000, -2000 }, new[] { S16(record, 8), S16(record, 10) });

                Assert.True(link.UpdateConsoleGamepad(psLayout));
                record = console.Receive();
                // Still serial 0: serials count per pad index, and this is the first record for
                // port 2.
                Assert.Equal(0u << 2 | 2u, U32(record, 0));
                // Cross maps to A and Options to Start.
                Assert.Equal((ushort)(XboxButton.A | XboxButton.Start), U16(record, 4));
                Assert.Equal(200, record[6]);
                // X at the right end (255) and Y at the top (0) both map to +32767: Y flips.
                Assert.Equal(new short[] { 32767, 32767 }, new[] { S16(record, 8), S16(record, 10) });

                // Disconnect sends one blank record per pad index 0 to 3; the first uint equals
                // the index alone, meaning serial 0, and the remaining 12 bytes are zero.
                link.Disconnect();
                for (uint pad = 0; pad < 4; pad++)
                {
                    byte[] blank = console.Receive();
                    Assert.Equal(pad, U32(blank, 0));
                    Assert.All(new ArraySegment<byte>(blank, 4, 12), b => Assert.Equal(0, b));
                }
            }
        }

        [Fact]
        public void J2_RemoteInputSendsHeaderThenPadMouseAndKeyboardRecords()
        {
            SceGamePad sce = PlugSce(SceUserId.User1, ControllerType.DualSense, 0, out var device);
            RemoteOutput.TriggerEffectV1 effect = new RemoteOutput.TriggerEffectV1 { TriggerMask = (byte)RemoteOutput.Trigger.Left };
            effect.LeftTrigger.Mode = (byte)RemoteOutput.TriggerEffectMode.SCE_WEAPON;
            sce.SetTriggerEffects(effect);
            device.L2 = 100;
            device.Touches = new[] { new ScePadTouch { x = 100, y = 200, id = 7 } };
            PlayStationGamePadLayout layout = new PlayStationGamePadLayout();
            Assert.True(sce.Update(layout));

            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                Assert.True(link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port));

                Assert.True(link.UpdateConsoleGamepad(layout));
                // This link puts an 8-byte header before each payload: a 16-bit version (3 when
                // sending), header size 8, a type byte (1 pad, 2 mouse, 3 keyboard) and a 16-bit
                // payload size, here 30.
                Assert.Equal(new byte[] { 3, 0, 8, 0, 1, 30, 0, 0 }, console.Receive());
                byte[] pad = console.Receive();
                Assert.Equal(30, pad.Length);
                // The first touch slot at 16 holds X 100 and Y 200 as 16-bit values, then ID 7 and
                // a has-input flag of 1; the second slot at 22 stays zero because only one touch
                // is down.
                Assert.Equal(new byte[] { 100, 0, 200, 0, 7, 1 }, new ArraySegment<byte>(pad, 16, 6));
                Assert.Equal(new byte[6], new ArraySegment<byte>(pad, 22, 6));
                // Only the left trigger has an effect (Left mask), so byte 28 carries
                // WeaponPulling and byte 29 for the right trigger stays zero.
                Assert.Equal(new byte[] { (byte)TriggerEffectState.WeaponPulling, 0 }, new ArraySegment<byte>(pad, 28, 2));

                // Nothing is read back until after Update; the datagrams then come as header and
                // payload, mouse before keyboard as they were passed.
                link.SendMouseEvent(1, 10, 20, -120, 640, 480);
                link.SendKeyboardEvent(1, 65, 'a');
                link.Update();
                Assert.Equal(new byte[] { 3, 0, 8, 0, 2, 26, 0, 0 }, console.Receive());
                byte[] mouse = console.Receive();
                // The 26-byte mouse payload holds the five values as uints from offset 4, with
                // -120 as its two's-complement bit pattern, and the first argument as a ushort at
                // 24.
                Assert.Equal(new uint[] { 10, 20, unchecked((uint)-120), 640, 480 },
                    new[] { U32(mouse, 4), U32(mouse, 8), U32(mouse, 12), U32(mouse, 16), U32(mouse, 20) });
                Assert.Equal(1, U16(mouse, 24));
                Assert.Equal(new byte[] { 3, 0, 8, 0, 3, 16, 0, 0 }, console.Receive());
                byte[] key = console.Receive();
                // The 16-byte keyboard payload holds 0, then the first argument, the key code 65
                // and the character 'a' as uints.
                Assert.Equal(new uint[] { 0, 1, 65, 'a' }, new[] { U32(key, 0), U32(key, 4), U32(key, 8), U32(key, 12) });
                link.Disconnect();
            }
        }

        [Fact]
        public void J2_UpdateReceivesConsoleOutputAndAppliesItToTheSceGamePadsOnItsPort()
        {
            // Both pads share port 1 and are enabled, so under EnabledOnly the one pad output
            // reaches both, while only the DualSense takes the trigger effect.
            SceGamePad dualSense = PlugSce(SceUserId.User1, ControllerType.DualSense, 1, out var dualSenseDevice);
            SceGamePad dualShock = PlugSce(SceUserId.User2, ControllerType.DualShock4, 1, out var dualShockDevice);
            dualSense.IsEnabled = dualShock.IsEnabled = true;

            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                Assert.True(link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port));
                // Right trigger only: weapon, start 3, end 7, strength 9.
                byte[] effects = { 2, 0, 0, 0, 0, 0, 2, 3, 7, 9, 0 };
                // Header version 2 announces a 25-byte pad, the 14 V0 bytes plus 11 effect bytes;
                // the light bar's fourth byte, 1, is its update flag.
                console.Send(TestConsole.Header(2, 25), TestConsole.OutputPad(1, 65535, 32768, new byte[] { 10, 20, 30, 1, 0, 0 }, effects));
                // Waits for two "Received" log lines, at most 200 rounds of 5 ms, before
                // UpdateHostGamePads runs.
                TestConsole.UpdateUntilReceived(link, Log, 2);
                link.UpdateHostGamePads(new List<IGamePad> { dualSense, dualShock }, new Guid[4], GamePadOutputModes.EnabledOnly);
                link.Disconnect();
            }

            foreach (ScePadDevice device in new[] { dualSenseDevice, dualShockDevice })
            {
                // 16-bit motor values become a byte; the values here fit value × 255 / 65535
                // rounded down: 65535 gives 255, and 32768 gives 127.5, so 127.
                Assert.Equal(new byte[] { 255, 127 }, new[] { device.Vibration.largeMotor, device.Vibration.smallMotor });
                Assert.Equal(new byte[] { 10, 20, 30 }, new[] { device.LightBar.Value.r, device.LightBar.Value.g, device.LightBar.Value.b });
            }
            Assert.Equal(new[] { 2, 3, 7, 9 }, new int[] { dualSenseDevice.RightTriggerEffect.mode,
                dualSenseDevice.RightTriggerEffect.startPosition, dualSenseDevice.RightTriggerEffect.endPosition, dualSenseDevice.RightTriggerEffect.strength });
            Assert.Equal(0, dualShockDevice.RightTriggerEffect.mode);
        }

        [Fact]
        public void V0PadAppliesVibrationAndLightBarResetButNoTriggerEffect()
        {
            SceGamePad pad = PlugSce(SceUserId.User1, ControllerType.DualSense, 2, out var device);
            // The colour set before the session shows that the reset byte clears the light bar to
            // null.
            pad.SetLightBarColor(1, 2, 3);
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                // Trailing bytes a V1 pad would carry are not read from a version 1 pad.
                byte[] v0 = TestConsole.OutputPad(2, 514, 0, new byte[] { 0, 0, 0, 0, 1, 0 });
                console.Send(TestConsole.Header(1, 14), v0);
                TestConsole.UpdateUntilReceived(link, Log, 2);
                // The pad is not enabled; only its VirtualID in slot 2 of the last-used list, the
                // output's port, selects it under OutputToLastUsed.
                link.UpdateHostGamePads(new List<IGamePad> { pad }, new[] { Guid.Empty, Guid.Empty, pad.VirtualID, Guid.Empty }, GamePadOutputModes.OutputToLastUsed);
                link.Disconnect();
            }

            // 514 × 255 / 65535 is exactly 2; the reset flag leaves LightBar null and neither
            // trigger has a mode.
            Assert.Equal(2, device.Vibration.largeMotor);
            Assert.Null(device.LightBar);
            Assert.Equal(0, device.RightTriggerEffect.mode + device.LeftTriggerEffect.mode);
        }

        [Theory]
        [InlineData(GamePadOutputModes.None, false, false)]
        [InlineData(GamePadOutputModes.EnabledOnly, true, false)]
        [InlineData(GamePadOutputModes.OutputToLastUsed, false, true)]
        public void OutputModesSelectTheHostPads(GamePadOutputModes mode, bool enabledPadVibrates, bool lastUsedPadVibrates)
        {
            // Both pads sit on port 0 and only the first is enabled: None drives neither,
            // EnabledOnly the enabled one, and OutputToLastUsed only the pad whose VirtualID is in
            // slot 0.
            SceGamePad enabled = PlugSce(SceUserId.User1, ControllerType.DualShock4, 0, out var enabledDevice);
            SceGamePad lastUsed = PlugSce(SceUserId.User2, ControllerType.DualShock4, 0, out var lastUsedDevice);
            enabled.IsEnabled = true;
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                console.Send(TestConsole.Header(1, 14), TestConsole.OutputPad(0, 65535, 65535, new byte[6]));
                TestConsole.UpdateUntilReceived(link, Log, 2);
                link.UpdateHostGamePads(new List<IGamePad> { enabled, lastUsed }, new[] { lastUsed.VirtualID, Guid.Empty, Guid.Empty, Guid.Empty }, mode);
                link.Disconnect();
            }

            Assert.Equal(enabledPadVibrates, enabledDevice.Vibration.largeMotor == 255);
            Assert.Equal(lastUsedPadVibrates, lastUsedDevice.Vibration.largeMotor == 255);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(26)]
        public void EmptyOrOversizedRecordIsDroppedAndTheNextDatagramIsReadAsHeader(int junkLength)
        {
            SceGamePad pad = PlugSce(SceUserId.User1, ControllerType.DualShock4, 3, out var device);
            pad.IsEnabled = true;
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                // The header promises 25 bytes but a 0- or 26-byte datagram follows; it must be
                // dropped, and the next header and pad then set the large motor to 100 (25700 ×
                // 255 / 65535 = 100).
                console.Send(TestConsole.Header(2, 25), new byte[junkLength],
                    TestConsole.Header(2, 25), TestConsole.OutputPad(3, 25700, 0, new byte[6], new byte[11]));
                TestConsole.UpdateUntilReceived(link, Log, 3);
                link.UpdateHostGamePads(new List<IGamePad> { pad }, new Guid[4], GamePadOutputModes.EnabledOnly);
                link.Disconnect();
            }

            Assert.Equal(100, device.Vibration.largeMotor);
        }

        [Fact]
        public void HeaderOfAnotherTypeIsDroppedAndTheNextDatagramIsReadAsHeader()
        {
            SceGamePad pad = PlugSce(SceUserId.User1, ControllerType.DualShock4, 3, out var device);
            pad.IsEnabled = true;
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                byte[] mouseHeader = TestConsole.Header(1, 26);
                // Turning the type byte to 2 makes a mouse header, which this test expects to be
                // dropped.
                mouseHeader[4] = 2;
                console.Send(mouseHeader);
                // Update runs on a task with a five-second wait, so an Update that blocks after
                // that header fails the assertion instead of hanging the test.
                System.Threading.Tasks.Task update = System.Threading.Tasks.Task.Run(() => TestConsole.UpdateUntilReceived(link, Log, 1));
                Assert.True(update.Wait(5000), "Update returns");
                // The pad output after it must still be read from a fresh header; 25700 gives a
                // large motor of 100.
                console.Send(TestConsole.Header(1, 14), TestConsole.OutputPad(3, 25700, 0, new byte[6]));
                TestConsole.UpdateUntilReceived(link, Log, 3);
                link.UpdateHostGamePads(new List<IGamePad> { pad }, new Guid[4], GamePadOutputModes.EnabledOnly);
                link.Disconnect();
            }

            Assert.Equal(100, device.Vibration.largeMotor);
        }

        [Fact]
        public void RepeatedMouseStateIsNotResentAndHeldKeyIsQueuedOnce()
        {
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteInput link = new ConsoleRemoteInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                // A first mouse event goes out as header and payload, two datagrams.
                link.SendMouseEvent(0, 5, 6, 0, 100, 100);
                link.Update();
                Assert.NotNull(console.Receive());
                Assert.NotNull(console.Receive());

                // The same mouse state again sends nothing; the two identical key-downs (first
                // argument 1) go out once, then the key-up (2).
                link.SendMouseEvent(0, 5, 6, 0, 100, 100);
                link.SendKeyboardEvent(1, 65, 'a');
                link.SendKeyboardEvent(1, 65, 'a');
                link.SendKeyboardEvent(2, 65, 'a');
                link.Update();
                // Header type Keyboard, key down; header type Keyboard, key up; nothing more.
                Func<uint> next = () => { byte[] d = console.Receive(); return d.Length == 8 ? d[4] : U32(d, 4); };
                Assert.Equal(new uint[] { 3, 1, 3, 2 }, new[] { next(), next(), next(), next() });
                // Nothing arriving within 300 ms shows no further datagram was sent.
                Assert.Null(console.Receive(300));
                link.Disconnect();
            }
        }

        [Fact]
        public void UpdateCountStaysWhenInputHasNotChanged()
        {
            using (TestConsole console = new TestConsole())
            {
                ConsoleRemoteXInput link = new ConsoleRemoteXInput(Log);
                link.Connect(TestConsole.CodeAddress, "127.0.0.1", console.Port);
                List<uint> counts = new List<uint>();
                // A record is sent on every call, but the serial in the upper 30 bits moves only
                // for changed input after the first: changed, changed, same, same gives 0, 1, 1,
                // 1.
                foreach (bool changed in new[] { true, true, false, false })
                {
                    link.UpdateConsoleGamepad(new XboxGamePadLayout { PadIndex = 3, HasInputChangedThisUpdate = changed });
                    uint packed = U32(console.Receive(), 0);
                    Assert.Equal(3u, packed & 3);
                    counts.Add(packed >> 2);
                }
                link.Disconnect();
                Assert.Equal(new uint[] { 0, 1, 1, 1 }, counts);
            }
        }
    }
}
