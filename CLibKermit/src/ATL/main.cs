/*
 * Declares fixed-size value types that stand for native objects, with static helpers that work on
 * them through raw pointers. NativeCell passes copying and releasing on to Module1 routines.
 * NativeString edits its own bytes. Its reset writes 7 to the int at offset 20, writes 0 to the
 * int at offset 16, and clears the first 16-bit unit. Its release frees memory through the first
 * int only when offset 20 holds 8 or more.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

#pragma warning disable 1591

namespace ATL
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	[StructLayout(LayoutKind.Sequential, Size=4)]
	public struct NativeCell
	{
		[SpecialName]
		public unsafe static void CopyTo(NativeCell* self, NativeCell* other)
		{
            Module1.CopyNativeCell(self, other);
		}

		[SpecialName]
		public unsafe static void Release(NativeCell* self)
		{
            Module1.ReleaseNativeCell(self);
		}
	}
}
namespace std
{
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size=28)]
	[MiscellaneousBits(64)]
	[UnsafeValueType]
	[DebugInfoInPDB]
	internal struct NativeString
	{
		[SpecialName]
		public unsafe static void AssignFrom(NativeString* self, NativeString* other)
		{
			*(int*)((byte*)self + 20) = 7;
			*(int*)((byte*)self + 16) = 0;
			*(short*)self = 0;
			// The reset above comes first, so AssignString always starts from the same known byte
			// state rather than whatever self held before.
			Module1.AssignString(self, other, 0u, uint.MaxValue);
		}

		[SpecialName]
		public unsafe static void ReleaseBuffer(NativeString* self)
		{
			// The comparison is unsigned; with the reset value 7 nothing is freed, so calling this
			// twice frees at most once.
			if ((uint)(*(int*)((byte*)self + 20)) >= 8u)
			{
				Module1.delete(*(int*)self);
			}
			*(int*)((byte*)self + 20) = 7;
			*(int*)((byte*)self + 16) = 0;
			*(short*)self = 0;
		}
	}
	[NativeCppClass]
	[DebugInfoInPDB]
	[MiscellaneousBits(64)]
	internal struct NativeDescriptor
	{
		[SpecialName]
		public unsafe static void CopyFrom(NativeDescriptor* self, NativeDescriptor* other)
		{
		}
	}
	[DebugInfoInPDB]
	[NativeCppClass]
	[MiscellaneousBits(64)]
	internal struct NativeDataUnit
	{
		[SpecialName]
		public unsafe static void MoveFrom(NativeDataUnit* self, NativeDataUnit* other)
		{
		}
	}
}
