/*
 * Tests the static helpers that translate pad button masks between the XInput and SCE bit layouts
 * and rescale an axis value between ranges, with clamping and flipped ranges.
 */
using LORVIVIO.Editor.Controls.GamePads;
using LORVIVIO.Interop.SCE;
using Xunit;

namespace LORVIVIO.Tests.GamePads
{
    public class UtilsTests
    {
        // Each XInput bit and its SCE button, both ways.
        [Theory]
        [InlineData(0x1u, Buttons.DPad_Up)]
        [InlineData(0x2u, Buttons.DPad_Down)]
        [InlineData(0x4u, Buttons.DPad_Left)]
        [InlineData(0x8u, Buttons.DPad_Right)]
        [InlineData(0x10u, Buttons.Options)]
        [InlineData(0x20u, Buttons.TouchPad)]
        [InlineData(0x40u, Buttons.L3)]
        [InlineData(0x80u, Buttons.R3)]
        [InlineData(0x100u, Buttons.L1)]
        [InlineData(0x200u, Buttons.R1)]
        [InlineData(0x1000u, Buttons.Cross)]
        [InlineData(0x2000u, Buttons.Circle)]
        [InlineData(0x4000u, Buttons.Square)]
        [InlineData(0x8000u, Buttons.Triangle)]
        public void ButtonConversionsBothWays(uint xinput, Buttons sce)
        {
            // Each row checks one bit in both directions, so a pair that converts one way but not
            // back fails here.
            Assert.Equal((uint)sce, Utils.ConvertXInputButtonsToSCEButtons(xinput));
            Assert.Equal(xinput, Utils.ConvertSCEButtonsToXInputButtons((uint)sce));
        }

        // Buttons with no counterpart are dropped (PS, L2/R2 bits, XInput's guide bit).
        [Fact]
        public void UnpairedButtonsAreDropped()
        {
            // Only Cross survives, as 0x1000; PS and L2 have no pair in the table above and vanish
            // without failing the call.
            Assert.Equal(0x1000u, Utils.ConvertSCEButtonsToXInputButtons((uint)(Buttons.PS | Buttons.L2 | Buttons.Cross)));
            Assert.Equal((uint)Buttons.Cross, Utils.ConvertXInputButtonsToSCEButtons(0x400 | 0x1000));
        }

        // Input is clamped to its range; an output range given high to low flips the axis.
        [Theory]
        [InlineData(300, 0, 255, 0, 255, 255)]
        [InlineData(-5, 0, 255, 0, 255, 0)]
        [InlineData(0, 0, 255, short.MaxValue, short.MinValue, short.MaxValue)]
        [InlineData(255, 0, 255, short.MaxValue, short.MinValue, short.MinValue)]
        [InlineData(short.MinValue, short.MinValue, short.MaxValue, 255, 0, 255)]
        [InlineData(255, 0, 255, 0, 1023, 1023)]
        public void RemapRangeClampsAndFlips(int value, int inMin, int inMax, int outMin, int outMax, int expected)
        {
            // For example, 255 on 0 to 255 with output short.MaxValue to short.MinValue gives
            // short.MinValue, because the input's top lands on the output's second end; 300 is
            // clamped to 255 before scaling.
            Assert.Equal(expected, Utils.RemapRange(value, inMin, inMax, outMin, outMax));
        }
    }
}
