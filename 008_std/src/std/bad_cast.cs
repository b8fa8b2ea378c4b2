/*
 * Reserves an opaque 24-byte native value. Only its first 8 bytes have a field, a private long,
 * and the declared Size fixes the total at 24.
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
	internal struct bad_cast
	{
		// Fields
		private long storage;
	}
}
