/*
 * Reserves a 16-byte native value flagged UnsafeValueType. Its private int names only the first 4
 * of those bytes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
internal struct tagRECT
{
	// Fields
	private int storage;
}
