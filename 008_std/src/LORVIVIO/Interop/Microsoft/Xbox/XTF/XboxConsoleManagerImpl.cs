/*
 * Holds an opaque 32-byte native manager value that is public but marked not CLS-compliant. Its
 * one private long spans 8 of the 32 bytes, and the StructLayout Size keeps the rest reserved.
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
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	[CLSCompliant(false)]
	public struct XboxConsoleManagerImpl
	{
		// Fields
		private long storage;
	}
}
