/*
 * Holds an opaque 8-byte native input client value that is public but flagged not CLS-compliant.
 * Here the one private long fills the whole declared size, so no bytes are left unnamed.
 */
using System;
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
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[CLSCompliant(false)]
	public struct XboxInputClientImpl
	{
		// Fields
		private long storage;
	}
}
