/*
 * Declares two opaque native node types, each exactly one 8-byte private long, which managed code
 * can store or pass but not inspect.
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

namespace msclr.interop.details
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct FirstContextNode
	{
		// Fields
		private long storage;
	}

	/// <summary>
	/// Matches FirstContextNode in size and layout but stays a separate type, so the two cannot be
	/// swapped by mistake.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct SecondContextNode
	{
		// Fields
		private long storage;
	}
}
