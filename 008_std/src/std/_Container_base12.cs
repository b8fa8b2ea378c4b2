/*
 * Reserves an opaque 8-byte native container base. The declared Size matches its single private
 * long, so managed code sees one word that it can copy or pass but not read.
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
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct _Container_base12
	{
		// Fields
		private long storage;
	}
}
