/*
 * Reserves a 60-byte native value flagged UnsafeValueType, 4 bytes more than tagTEXTMETRICA. Its
 * private int names just the first 4.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 60)]
[UnsafeValueType]
internal struct tagTEXTMETRICW
{
	// Fields
	private int storage;
}
