/*
 * Reserves an 8-byte native value that managed code treats as opaque. Its declared Size equals its
 * single private long, so the struct is exactly that one word.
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

namespace StartupSupport
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct LanguageSupport
	{
		// Fields
		private long storage;
	}
}
