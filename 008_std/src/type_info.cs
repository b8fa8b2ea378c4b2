/*
 * Reserves a 24-byte native value flagged UnsafeValueType. Its private long names 8 bytes, and the
 * declared Size holds the remaining 16.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
[UnsafeValueType]
internal struct type_info
{
	// Fields
	private long storage;
}
