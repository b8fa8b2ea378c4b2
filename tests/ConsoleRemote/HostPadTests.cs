/*
 * Checks what host pads put into the layouts the remote links send, and which addresses the
 * network adapter accepts. The class derives from PadDeviceTest, so each test plugs devices with
 * PlugSce or PlugXbox, sets raw device values, calls Update on the pad with a fresh layout and
 * compares the fields; Dispose then unplugs every user id.
 */
using System.Linq;
using System.Net;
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
    public class HostPadTests : PadDeviceTest
    {
        [Fact]
        public void J3_HostPadsFillThePlayStationAndXboxLayouts()
        {
            // Port 1 given here comes back as ps.PadIndex at the end, so the layout takes its
            // index from GamePadPortIndex.
            SceGamePad sce = PlugSce(SceUserId.User1, ControllerType.DualSense, 1, out var device);
            // The Both mask gives each trigger its own mode, and each mode shows up as that
            // trigger's state in the layout: SCE_FEEDBACK as FeedbackActive and SCE_VIBRATION as
            // VibrationActive.
            RemoteOutput.TriggerEffectV1 effect = new RemoteOutput.TriggerEffectV1 { TriggerMask = (byte)RemoteOutput.Trigger.Both };
            effect.LeftTrigger.Mode = (byte)RemoteOutput.TriggerEffectMode.SCE_FEEDBACK;
            effect.RightTrigger.Mode = (byte)RemoteOutput.TriggerEffectMode.SCE_VIBRATION;
            sce.SetTriggerEffects(effect);
            device.LeftX = 0;
            device.LeftY = 255;
            device.RightX = 200;
            device.RightY = 50;
            device.L2 = 10;
            device.R2 = 250;
            device.Touches = new[] { new ScePadTouch { x = 300, y = 400, id = 1 }, new ScePadTouch { x = 500, y = 600, id = 2 } };
            PlayStationGamePadLayout ps = new PlayStationGamePadLayout();
            Assert.True(sce.Update(ps));
            // Sticks and analog triggers pass into the layout unchanged as bytes.
            Assert.Equal(new byte[] { 0, 255, 200, 50, 10, 250 }, new[] { ps.LX, ps.LY, ps.RX, ps.RY, ps.L2, ps.R2 });
            Assert.Equal(new[] { "300,400,1,True", "500,600,2,True" }, ps.TouchLayouts.Select(t => $"{t.X},{t.Y},{t.ID},{t.HasInput}"));
            Assert.Equal(new[] { (sbyte)TriggerEffectState.FeedbackActive, (sbyte)TriggerEffectState.VibrationActive }, new[] { ps.LeftTriggerState, ps.RightTriggerState });
            Assert.Equal(1u, ps.PadIndex);

            XboxGamePad xbox = PlugXbox(XUserId.User1, 0, out var xinput);
            xinput.LeftTrigger = 255;
            xinput.RightTrigger = 51;
            XboxGamePadLayout layout = new XboxGamePadLayout();
            Assert.True(xbox.Update(layout));
            // Raw triggers of 0 to 255 become 0 to 1023; both expected values fit value × 1023 /
            // 255 rounded down, e.g. 51 × 1023 / 255 = 204.6, giving 204, and 255 gives exactly
            // 1023.
            Assert.Equal(new ushort[] { 1023, 204 }, new[] { layout.LeftTrigger, layout.RightTrigger });
        }

        [Fact]
        public void J4_NetworkAdapterKeepsOnlyALocalEthernetAddressOtherThanTheDefault()
        {
            IPAddress defaultAddress = DefaultNetworkAdapter.GetDefaultIpAddress();
            RemoteConsoleNetworkAdapter adapter = new RemoteConsoleNetworkAdapter();
            Assert.Equal(defaultAddress, adapter.CurrentIpAddress);

            foreach (IPAddress other in DefaultNetworkAdapter.GetLocalIpAddresses().Skip(1))
            {
                adapter.CurrentIpAddress = other;
                Assert.Equal(other, adapter.CurrentIpAddress);
            }

            foreach (IPAddress fallsBack in new[] { IPAddress.Parse("127.0.0.2"), defaultAddress })
            {
                adapter.CurrentIpAddress = fallsBack;
                Assert.Equal(defaultAddress, adapter.CurrentIpAddress);
            }
        }
    }
}
