/*
 * Static helpers for moving pad state between XInput and SCE form. The two button functions test
 * one source bit at a time and set the matching target bit, using the same fourteen pairs in both
 * directions. RemapRange rescales a value linearly from one range to another after passing it
 * through the Clamp extension.
 */
using LORVIVIO.Base.Extensions;
using LORVIVIO.Interop.SCE;

namespace LORVIVIO.Editor.Controls.GamePads
{
    public static class Utils
    {
        /// <summary>
        /// Tests each XInput mask from 0x1 to 0x8000, skipping 0x400 and 0x800, and ORs in the
        /// matching SCE Buttons value. For example, 0x1001 (up and A) gives DPad_Up | Cross.
        /// </summary>
        public static uint ConvertXInputButtonsToSCEButtons(uint xinputButtons)
        {
            uint sceButtons = 0;
            // Zero returns at once; any bit outside the fourteen tested masks is dropped.
            if (xinputButtons == 0)
            {
                return sceButtons;
            }

            // D-pad Up
            sceButtons |= ((xinputButtons & 0x1) != 0) ? (uint)Buttons.DPad_Up : 0;
            // D-pad Left
            sceButtons |= ((xinputButtons & 0x4) != 0) ? (uint)Buttons.DPad_Left : 0;
            // D-pad Down
            sceButtons |= ((xinputButtons & 0x2) != 0) ? (uint)Buttons.DPad_Down : 0;
            // D-pad Right
            sceButtons |= ((xinputButtons & 0x8) != 0) ? (uint)Buttons.DPad_Right : 0;
            // Start Button
            sceButtons |= ((xinputButtons & 0x10) != 0) ? (uint)Buttons.Options : 0;
            // Back Button
            sceButtons |= ((xinputButtons & 0x20) != 0) ? (uint)Buttons.TouchPad : 0;
            // Left Bumper
            sceButtons |= ((xinputButtons & 0x100) != 0) ? (uint)Buttons.L1 : 0;
            // Right Bumper
            sceButtons |= ((xinputButtons & 0x200) != 0) ? (uint)Buttons.R1 : 0;
            // Left Thumbstick Pressed
            sceButtons |= ((xinputButtons & 0x40) != 0) ? (uint)Buttons.L3 : 0;
            // Right Thumbstick Pressed
            sceButtons |= ((xinputButtons & 0x80) != 0) ? (uint)Buttons.R3 : 0;
            // A
            sceButtons |= ((xinputButtons & 4096) != 0) ? (uint)Buttons.Cross : 0;
            // B
            sceButtons |= ((xinputButtons & 0x2000) != 0) ? (uint)Buttons.Circle : 0;
            // X
            sceButtons |= ((xinputButtons & 16384) != 0) ? (uint)Buttons.Square : 0;
            // Y
            sceButtons |= ((xinputButtons & 32768) != 0) ? (uint)Buttons.Triangle : 0;

            return sceButtons;
        }

        /// <summary>
        /// The reverse of the function above with the same pairs. For example, a mask holding L1
        /// and Cross gives 0x100 | 0x1000 = 0x1100.
        /// </summary>
        public static uint ConvertSCEButtonsToXInputButtons(uint sceButtons)
        {
            uint xinputButtons = 0;
            if (sceButtons == 0)
            {
                // sceButtons is 0 here, so this returns 0, as the other function does.
                return sceButtons;
            }

            // Up
            xinputButtons |= ((sceButtons & (uint)Buttons.DPad_Up) != 0) ? 1U : 0;
            // Left
            xinputButtons |= ((sceButtons & (uint)Buttons.DPad_Left) != 0) ? 4U : 0;
            // Down
            xinputButtons |= ((sceButtons & (uint)Buttons.DPad_Down) != 0) ? 2U : 0;
            // Right
            xinputButtons |= ((sceButtons & (uint)Buttons.DPad_Right) != 0) ? 8U : 0;
            // Options - Start Button
            xinputButtons |= ((sceButtons & (uint)Buttons.Options) != 0) ? 0x10U : 0;
            // Touch Pad - Back Button
            xinputButtons |= ((sceButtons & (uint)Buttons.TouchPad) != 0) ? 0x20U : 0;
            // L1 - Left Bumper
            xinputButtons |= ((sceButtons & (uint)Buttons.L1) != 0) ? 0x100U : 0;
            // R1 - Right Bumper
            xinputButtons |= ((sceButtons & (uint)Buttons.R1) != 0) ? 0x200U : 0;
            // L3 - Left Thumbstick Pressed
            xinputButtons |= ((sceButtons & (uint)Buttons.L3) != 0) ? 0x40U : 0;
            // R3 - Right Thumbstick Pressed
            xinputButtons |= ((sceButtons & (uint)Buttons.R3) != 0) ? 0x80U : 0;
            // Cross
            xinputButtons |= ((sceButtons & (uint)Buttons.Cross) != 0) ? 4096U : 0;
            // Circle
            xinputButtons |= ((sceButtons & (uint)Buttons.Circle) != 0) ? 8192U : 0;
            // Square
            xinputButtons |= ((sceButtons & (uint)Buttons.Square) != 0) ? 16384U : 0;
            // Triangle
            xinputButtons |= ((sceButtons & (uint)Buttons.Triangle) != 0) ? 32768U : 0;

            return xinputButtons;
        }

        /// <summary>
        /// Works in float: val is clamped to in_Min..in_Max, its fraction of the input span is
        /// scaled by the output span, and the result is added to out_Min. The int cast truncates
        /// toward zero; for example, (512, 0, 1023, 0, 255) gives 512 / 1023 × 255 = 127.6, so 127.
        /// </summary>
        public static int RemapRange(int val, int in_Min, int in_Max, int out_Min, int out_Max)
        {
            // Swapping out_Min and out_Max flips direction. For example, (0, 0, 255,
            // short.MaxValue, short.MinValue) gives 32767, and 255 gives 32767 + 1 × (−65535) =
            // −32768.
            return out_Min + (int)(((float)val.Clamp(in_Min, in_Max) - in_Min) / (float)(in_Max - in_Min) * (out_Max - out_Min));
        }
    } // Utils
} // LORVIVIO.Editor.Controls.GamePads
