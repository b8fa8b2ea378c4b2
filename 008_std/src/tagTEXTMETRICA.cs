/*
 * Reserves a 56-byte native value flagged UnsafeValueType. Only the first 4 bytes are named,
 * through its private int.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 56)]
[UnsafeValueType]
internal struct tagTEXTMETRICA
{
	// Fields
	private int storage;
}
