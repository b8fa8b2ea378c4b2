/*
 * Reserves an opaque 24-byte native enumerator value. The single private long covers only the
 * first 8 bytes, so managed code can copy or pass the block but cannot read into it.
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

namespace LORVIVIO.Interop.Microsoft.Xbox.XTF
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct XboxConsoleEnumerator
	{
		// Fields
		private long storage;
	}
}
