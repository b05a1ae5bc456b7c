/*
 * Does pointer arithmetic and reads over unmanaged memory for the routing-table code. Increment
 * adds a byte offset to the pointer's 64-bit value. The generic forms step by the marshalled size
 * of T, and ElementAt uses that size to index an array of structures. The Read methods combine
 * bytes most significant first.
 */
using System;
using System.Runtime.InteropServices;

namespace IntPtrExtensions
{
    public static class IntPtrExtensions
    {
        public static IntPtr Increment(this IntPtr ptr, int BytesToIncrement)
        {
            // BytesToIncrement may be negative to step backwards.
            return (new IntPtr(ptr.ToInt64() + BytesToIncrement));
        }

        public static IntPtr Increment<T>(this IntPtr ptr)
        {
            return Increment(ptr, Marshal.SizeOf(typeof(T)));
        }

        public static T ElementAt<T>(this IntPtr ptr, int index)
        {
            // The offset is the marshalled size times the index; index 3 of a 12-byte struct
            // starts 36 bytes in.
            int offset = Marshal.SizeOf(typeof(T)) * index;

            return ((T)Marshal.PtrToStructure(Increment(ptr, offset), typeof(T)));
        }

        public static T ElementAt<T>(this IntPtr ptr)
        {
            return ((T)Marshal.PtrToStructure(ptr, typeof(T)));
        }

        public static ulong ReadULong(this IntPtr ptr)
        {
            return ((ulong)Marshal.ReadInt64(ptr));
        }

        public static ulong ReadNumeric(this IntPtr intptrBuff, ushort Length = 8)
        {
            // The value is read big-endian: bytes 01 02 with Length 2 give 0x0102. Length is
            // capped at 8, and a Length of 0 still reads one byte because the first read sits
            // outside the loop.
            Length = Math.Min(Length, (ushort)8);
            ulong number = Marshal.ReadByte(intptrBuff);

            for (ushort i = 1; i < Length; i++)
            {
                number <<= 8;
                number |= Marshal.ReadByte(intptrBuff, i);
            }

            return (number);
        }

        public static uint ReadUInt32(this IntPtr intptrBuff, ushort Length = 4)
        {
            // The cap of four bytes keeps the result within a uint.
            Length = Math.Min(Length, (ushort)4);
            uint number = Marshal.ReadByte(intptrBuff);

            for (ushort i = 1; i < Length; i++)
            {
                number <<= 8;
                number |= Marshal.ReadByte(intptrBuff, i);
            }

            return (number);
        }

        public static ushort ReadUInt16(this IntPtr intptrBuff, ushort Length = 2)
        {
            Length = Math.Min(Length, (ushort)2);
            ushort number = Marshal.ReadByte(intptrBuff);

            for (ushort i = 1; i < Length; i++)
            {
                number <<= 8;
                number |= Marshal.ReadByte(intptrBuff, i);
            }

            return (number);
        }

        public static byte[] ReadBytes(this IntPtr intptrBuff, ushort Length)
        {
            // Exactly Length bytes are copied, so the memory at the pointer must hold at least
            // that many.
            byte[] buff = new byte[Length];
            Marshal.Copy(intptrBuff, buff, 0, Length);
            return (buff);
        }
    }
}
