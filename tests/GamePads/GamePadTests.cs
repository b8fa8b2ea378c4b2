/*
 * Checks the SCE and XInput pad wrappers against devices the tests plug in. Each pad fills its own
 * layout unchanged and the other layout through button and axis remapping. A pad reports input
 * only when a stick or trigger leaves its dead zone. Every test plugs a device into a numbered
 * slot, builds the pad for the matching user, and unplugs in a finally block so a failed assertion
 * cannot leave the slot taken.
 */
using LORVIVIO.Editor.Controls.GamePads;
using LORVIVIO.Editor.Controls.GamePads.GamePadLayout;
using LORVIVIO.Interop.Microsoft.XInput;
using LORVIVIO.Interop.SCE;
using Xunit;
using SceUserId = LORVIVIO.Interop.SCE.UserId;
using XInputUserId = LORVIVIO.Interop.Microsoft.XInput.UserId;

namespace LORVIVIO.Tests.GamePads
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so no two tests plug into the same slot
    /// at once; every SCE test here uses slot 4.
    /// </summary>
    [Collection("Pad devices")]
    public class GamePadTests
    {
        // J3: an SCE pad fills the PlayStation layout as read and the Xbox layout remapped.
        [Fact]
        public void SceGamePadFillsBothLayouts()
        {
            LORVIVIO.Interop.SCE.Pad.Initialise();
            // Axes left unset stay at the device's centre of 128, which is why LY and RX read 128
            // below.
            ScePadDevice device = ScePadDevice.PlugIn(4, ControllerType.DualSense);
            device.Buttons = (uint)(Buttons.Cross | Buttons.DPad_Up);
            device.LeftX = 0;
            device.RightY = 0;
            device.L2 = 255;
            try
            {
                SceGamePad pad = new SceGamePad(SceUserId.User4);
                Assert.True(pad.Connect() && pad.IsConnected);

                PlayStationGamePadLayout ps = new PlayStationGamePadLayout();
                Assert.True(pad.Update(ps));
                Assert.Equal((uint)(Buttons.Cross | Buttons.DPad_Up), ps.Buttons);
                Assert.Equal(new byte[] { 0, 128, 128, 0, 255, 0 }, new[] { ps.LX, ps.LY, ps.RX, ps.RY, ps.L2, ps.R2 });

                XboxGamePadLayout xbox = new XboxGamePadLayout();
                Assert.True(pad.Update(xbox));
                Assert.Equal(0x1000 | 0x1, xbox.Buttons);
                // LeftX 0, the bottom of 0 to 255, maps to the bottom of the short range, while
                // RightY 0 maps to the top because the Y axis is flipped.
                Assert.Equal(short.MinValue, xbox.LeftThumbstickX);
                Assert.Equal(short.MaxValue, xbox.RightThumbstickY); // PlayStation's top is XInput's up
                // L2 at 255 scales to 1023, the top of the Xbox layout's trigger range.
                Assert.Equal(1023, xbox.LeftTrigger);
                pad.GamePad.Dispose();
            }
            finally
            {
                ScePadDevice.Unplug(4);
            }
        }

        // J3: an XInput pad fills the Xbox layout as read and the PlayStation layout remapped.
        [Fact]
        public void XboxGamePadFillsBothLayouts()
        {
            // Slot 3 is read by User4, just as slot 2 is read by User3 in the dead zone test
            // below.
            XInputDevice device = XInputDevice.PlugIn(3);
            device.Buttons = 0x2000 | 0x10; // B, Start
            device.SetLeftThumb(short.MaxValue, short.MaxValue);
            device.RightTrigger = 255;
            try
            {
                XboxGamePad pad = new XboxGamePad(XInputUserId.User4);
                Assert.True(pad.Connect() && pad.IsConnected);

                XboxGamePadLayout xbox = new XboxGamePadLayout();
                Assert.True(pad.Update(xbox));
                Assert.Equal(0x2000 | 0x10, xbox.Buttons);
                Assert.Equal(short.MaxValue, xbox.LeftThumbstickY);
                Assert.Equal(1023, xbox.RightTrigger);

                PlayStationGamePadLayout ps = new PlayStationGamePadLayout();
                Assert.True(pad.Update(ps));
                Assert.Equal((uint)(Buttons.Circle | Buttons.Options), ps.Buttons);
                // Full right and full up give LX 255 and LY 0, with the Y axis flipped. The
                // centred right stick reads 127 and 128 rather than one shared value, because
                // short zero is not the exact middle of the short range and Y runs the other way.
                Assert.Equal(new byte[] { 255, 0, 127, 128, 0, 255 }, new[] { ps.LX, ps.LY, ps.RX, ps.RY, ps.L2, ps.R2 });
                // Disposing twice frees the pad's native block once.
                pad.GamePad.Dispose();
                pad.GamePad.Dispose();
            }
            finally
            {
                XInputDevice.Unplug(3);
            }
        }

        // The SCE stick dead zone is 10 either side of the 128 centre.
        [Theory]
        [InlineData(128, 128, false)]
        [InlineData(118, 138, false)]
        [InlineData(117, 128, true)]
        [InlineData(128, 139, true)]
        public void SceStickDeadZone(byte x, byte y, bool hasInput)
        {
            LORVIVIO.Interop.SCE.Pad.Initialise();
            ScePadDevice device = ScePadDevice.PlugIn(4, ControllerType.DualShock4);
            device.RightX = x;
            device.RightY = y;
            try
            {
                SceGamePad pad = new SceGamePad(SceUserId.User4);
                PlayStationGamePadLayout layout = new PlayStationGamePadLayout();
                // Update returns whether any reading passed its dead zone: 118 is exactly 10 below
                // centre and counts as none, while 117 is 11 below and counts as input.
                Assert.Equal(hasInput, pad.Update(layout));
                Assert.Equal(hasInput ? x : (byte)128, layout.RX); // a pad with no input leaves the layout alone
                pad.GamePad.Dispose();
            }
            finally
            {
                ScePadDevice.Unplug(4);
            }
        }

        // XInput's documented dead zones: left stick 7849, right stick 8689 (by magnitude, either
        // direction), triggers 30.
        [Theory]
        [InlineData(7849, 0, 0, 0, 0, false)]
        [InlineData(5000, -6000, 0, 0, 0, false)]
        [InlineData(5600, -5600, 0, 0, 0, true)]
        [InlineData(0, 0, -8689, 0, 0, false)]
        [InlineData(0, 0, -8690, 0, 0, true)]
        [InlineData(0, 0, 0, 0, 30, false)]
        [InlineData(0, 0, 0, 0, 31, true)]
        public void XInputDeadZones(short lx, short ly, short rx, short ry, byte trigger, bool hasInput)
        {
            XInputDevice device = XInputDevice.PlugIn(2);
            device.SetLeftThumb(lx, ly);
            device.SetRightThumb(rx, ry);
            device.LeftTrigger = trigger;
            try
            {
                // The stick dead zone is judged by magnitude: (5000, -6000) has a length of about
                // 7810, under 7849, so it is no input, while (5600, -5600) has about 7920 and
                // counts. A value of 7849, -8689 or 30 sits exactly on its limit and counts as
                // none.
                Assert.Equal(hasInput, new XboxGamePad(XInputUserId.User3).Update(new XboxGamePadLayout()));
            }
            finally
            {
                XInputDevice.Unplug(2);
            }
        }
    }
}
