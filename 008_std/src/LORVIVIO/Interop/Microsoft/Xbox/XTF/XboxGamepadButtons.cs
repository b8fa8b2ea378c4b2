/*
 * Gives each gamepad button its own bit, from 1 up to 32768. Pressed buttons then combine by
 * bitwise OR into a 16-bit mask, so A | B gives 16 + 32 = 48.
 */
using System.Runtime.CompilerServices;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
	public enum XboxGamepadButtons
	{
		RIGHT_THUMBSTICK = 32768,

		LEFT_THUMBSTICK = 16384,

		RIGHT_SHOULDER = 8192,

		LEFT_SHOULDER = 4096,

		DPAD_RIGHT = 2048,

		DPAD_LEFT = 1024,

		DPAD_DOWN = 512,

		DPAD_UP = 256,

		Y = 128,

		X = 64,

		B = 32,

		A = 16,

		VIEW = 8,

		MENU = 4,

		NEXUS = 2,

		ENROLL = 1,

		NONE = 0,
	}
}
