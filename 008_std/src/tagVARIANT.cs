/*
 * Mirrors a 24-byte native value whose nested types describe six alternative layouts of those same
 * bytes. Each of VariantUnionA through VariantUnionF uses explicit layout with its long at offset
 * 0 and a Size of 24, so any one of them can overlay the whole outer struct. Inside each union, a
 * 24-byte sequential Record nests a 16-byte explicit Value, which in turn nests a 16-byte
 * sequential Blob. The six hierarchies differ only in their letter suffix, and their sizes match
 * level by level, so a size change at one level needs checking against the outer 24 bytes and
 * against the sibling unions.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

#pragma warning disable CS0109 // Member does not hide an inherited member; new keyword is not required

/// <summary>
/// This is the outer value, 24 bytes in sequential layout. Only its first 8 bytes are named, by the
/// private long, and the nested unions below are declared with the same total size.
/// </summary>
[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct tagVARIANT
{
	// Fields
	private long storage;

	// Nested Types
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionA
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordA
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueA
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobA
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}

	/// <summary>
	/// Explicit layout places the long at offset 0, so any field added here overlaps it unless it
	/// is given another offset. The Size of 24 equals that of the outer struct.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionB
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordB
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueB
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobB
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}

	/// <summary>
	/// Same shape as VariantUnionB: RecordC is 24 bytes, while its ValueC and BlobC are 16 each, so
	/// a Blob exactly fills the Value that contains it.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionC
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordC
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueC
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobC
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}

	/// <summary>
	/// The Value level reserves 16 of the Record's 24 bytes, leaving 8. This holds alike in union D
	/// and in every sibling union.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionD
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordD
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueD
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobD
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}

	/// <summary>
	/// Each level's size is fixed by StructLayout rather than by its fields. For example, RecordE
	/// declares one 8-byte long yet occupies 24 bytes.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionE
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordE
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueE
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobE
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}

	/// <summary>
	/// This is the last of the six unions. It repeats the 24/24/16/16-byte pattern of union,
	/// Record, Value and Blob seen in A through E.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	internal struct VariantUnionF
	{
		// Nested Types
		[NativeCppClass]
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		internal struct RecordF
		{
			// Fields
			private long storage;

			// Nested Types
			[NativeCppClass]
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			internal struct ValueF
			{
				// Fields
				[FieldOffset(0)]
				private long storage;

				// Nested Types
				[NativeCppClass]
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				internal struct BlobF
				{
					// Fields
					private long storage;
				}
			}
		}

		// Fields
		[FieldOffset(0)]
		private long storage;
	}
}
