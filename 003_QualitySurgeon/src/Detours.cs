using System;
using System.Collections.Generic;
using System.Reflection;

namespace QualitySurgeon
{
    /// <summary>
    /// Keeps parallel lists of each patched source and its destination, naming and entry address,
    /// for inspection; entries at the same index belong together.
    /// </summary>
    public static class Detours
    {
        private static List<string> detoured = new List<string>();
		private static List<string> destinations = new List<string>();


		/// <summary>
		/// Overwrites the start of the source method's compiled code so every call jumps to the
		/// destination. Returns false only when either method is null; a patch cannot be undone.
		/// </summary>
		public static unsafe bool TryDetourFromTo(MethodInfo source, MethodInfo destination)
		{
			if (source == null) return false;
			if (destination == null) return false;
			string sourceString = source.DeclaringType.FullName + "."
				+ source.Name
				+ " @ 0x" + source.MethodHandle.GetFunctionPointer().ToString("X" + (IntPtr.Size*2));
			string destinationString = destination.DeclaringType.FullName + "."
				+ destination.Name
				+ " @ 0x" + destination.MethodHandle.GetFunctionPointer().ToString("X" + (IntPtr.Size*2));
			// Recorded before patching, so the address shown is the source entry before it was
			// overwritten.
			detoured.Add(sourceString);
			destinations.Add(destinationString);
			if (IntPtr.Size == sizeof(Int64))
			{
				// 64-bit systems use 64-bit absolute addresses
				var sourceBase = source.MethodHandle.GetFunctionPointer().ToInt64();
				var destinationBase = destination.MethodHandle.GetFunctionPointer().ToInt64();
				byte* pointerRawSource = (byte*)sourceBase;
				// The 8-byte target sits after the two opcode bytes, so the 64-bit patch covers 12
				// bytes: 2 opcode, 8 address, 2 jump.
				long* sourceAddr = (long*)(pointerRawSource + 0x2);
				*(pointerRawSource + 0x0) = 0x48;  // x86-64 hot-patch for unconditional absolute jump to 64-bit address
				*(pointerRawSource + 0x1) = 0xB8;
				*sourceAddr = destinationBase;     // where to jump
				*(pointerRawSource + 0xA) = 0xFF;
				*(pointerRawSource + 0xB) = 0xE0;
			}
			else
			{
				// 32-bit systems use 32-bit relative offset
				var sourceBase = source.MethodHandle.GetFunctionPointer().ToInt32();
				var destinationBase = destination.MethodHandle.GetFunctionPointer().ToInt32();
				byte* pointerRawSource = (byte*)sourceBase;
				// The 32-bit patch is 5 bytes: one opcode, then a 4-byte offset measured from the
				// end of those 5 bytes.
				int* sourceAddr = (int*)(pointerRawSource + 1);
				*pointerRawSource = 0xE9; // x86 opcode for 32-bit relative jump
				*sourceAddr = (int)(destinationBase - sourceBase - 5); // where to jump, relative to next instruction
			}
			return true;
		}
    }
}
