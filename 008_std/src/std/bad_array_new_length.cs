/*
 * Reserves an opaque 24-byte native value. Its private long covers 8 bytes and StructLayout
 * reserves the other 16, giving it the same size as bad_alloc and exception.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

namespace std
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct bad_array_new_length
	{
		// Fields
		private long storage;
	}
}
