/*
 * Converts between hex text and bytes, formats IP address bytes, and swaps integers into network
 * byte order for the flow-building code. GetHexBytes decodes pairs of hex digits using the offset
 * fields at the end of the class, and GetHexString is its uppercase inverse. The reverseByteOrder
 * overloads read an integer's bytes through overlapping-field structs. BytesToUInt32 treats the
 * first byte as least significant.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

internal static class FlowBuilderHelpers
{
    public static byte[] GetHexBytes(string hex, int hexlength = -1)
    {
        // A length of -1 means the whole string, so GetHexBytes("1F") decodes two characters from
        // index 0.
        if (hexlength == -1)
        {
            hexlength = hex.Length;
        }

        return GetHexBytes(hex, 0, hexlength);
    }

    public static byte[] GetHexBytes(string hex, int start, int hexlength)
    {
        // An empty or odd length yields an empty array rather than a partial decode.
        if (hexlength == 0 || hexlength % 2 != 0)
        {
            return (new byte[0]);
        }

        byte[] bytes = new byte[hexlength / 2];
        int j = 0;

        // The bound stops at the string's end, so a length running past it leaves the remaining
        // output bytes zero.
        for (int i = start; i < Math.Min(start + hexlength, hex.Length); i += 2)
        {
            // A digit's value comes from subtracting an offset: lowercase range first, then
            // uppercase, otherwise digits; 'f' minus offset_a16 gives 15.
            byte b1 = (byte)hex[i];
            if (b1 >= offset_a)
            {
                b1 -= offset_a16;
            }
            else if (b1 >= offset_A)
            {
                b1 -= offset_A16;
            }
            else
            {
                b1 -= offset_0;
            }

            byte b2 = (byte)hex[i + 1];
            if (b2 >= offset_a)
            {
                b2 -= offset_a16;
            }
            else if (b2 >= offset_A)
            {
                b2 -= offset_A16;
            }
            else
            {
                b2 -= offset_0;
            }

            // High digit times 16 plus low digit, so "1F" gives 16*1 + 15 = 31.
            bytes[j++] = (byte)(16 * b1 + b2);
        }

        return bytes;
    }

    public static string GetHexString(byte[] Bytes)
    {
        var hexChars = "0123456789ABCDEF";
        var hex = new StringBuilder();
        foreach (var b in Bytes)
        {
            // The high nibble, then the low nibble, index the table, so 0x1F becomes "1F".
            hex.Append(hexChars[b >> 4]);
            hex.Append(hexChars[b & 0x0F]);
        }

        return hex.ToString();
    }

    public static ushort reverseByteOrder(ushort u)
    {
        // s shares storage with b0 and b1; with b0 as the low byte, as on little-endian hosts,
        // 0x1234 comes back as 0x3412.
        TwoBytesUnion b;
        b.b1 = b.b0 = 0;
        b.s = u;
        return (ushort)(b.b0 << 8 | b.b1);
    }

    public static uint reverseByteOrder(uint u)
    {
        FourBytesUnion b;
        b.b0 = b.b1 = b.b2 = b.b3 = 0;
        b.u = u;
        // This is the same swap for four bytes: 0x11223344 becomes 0x44332211 on a little-endian
        // host.
        return (uint)b.b0 << 24 | (uint)b.b1 << 16 | (uint)b.b2 << 8 | (uint)b.b3;
    }

    public static uint BytesToUInt32(byte[] bytes, int startOffset = 0)
    {
        uint value = 0;

        // bytes[startOffset] is the least significant byte, so {1,2,3,4} gives 0x04030201.
        for (int i = 3; i >= 0; i--)
        {
            value += ((uint)bytes[startOffset + i] << (8 * i));
        }

        return value;
    }

    public static string BytesToIPString(byte[] address)
    {
        if (address != null)
        {
            // Only 4- and 16-byte arrays become addresses; any other length, or null, gives an
            // empty string.
            switch (address.Length)
            {
                case 4:
                    return (new IPAddress(address).ToString());
                case 16:
                    return (new IPAddress(address).ToString());
                default:
                    return (string.Empty);
            }
        }
        else
        {
            return (string.Empty);
        }
    }

    public static byte[] IPv4ToIPv6(byte[] ipv4bytes)
    {
        byte[] bytes = new byte[16];

        try
        {
            // This builds the mapped form ::ffff:a.b.c.d. ipv4bytes[3] is read first, so a null or
            // shorter array throws at once, the exception is swallowed, and all sixteen bytes stay
            // zero.
            bytes[15] = ipv4bytes[3];
            bytes[14] = ipv4bytes[2];
            bytes[13] = ipv4bytes[1];
            bytes[12] = ipv4bytes[0];
            bytes[11] = 0xFF;
            bytes[10] = 0xFF;
        }
        catch
        {
        }

        return (bytes);
    }

    /// <summary>
    /// Length is the number of leading bytes to skip, not a count to copy; pb must have room for
    /// val.Length - Length bytes.
    /// </summary>
    internal static unsafe void CopyToPointer(byte[] val, int Length, byte* pb)
    {
        if (val != null)
        {
            try
            {
                // can copy whole thing, or skip Length bytes
                for (int i = Length; i < val.Length; i++)
                {
                    *(pb++) = val[i];
                }

            }
            catch
            { }
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct TwoBytesUnion
    {
        [FieldOffset(0)]
        public ushort s;

        [FieldOffset(0)]
        public byte b0;

        [FieldOffset(1)]
        public byte b1;
    }

    [StructLayout(LayoutKind.Explicit)]
    private struct FourBytesUnion
    {
        [FieldOffset(0)]
        public uint u;

        [FieldOffset(0)]
        public byte b0;

        [FieldOffset(1)]
        public byte b1;

        [FieldOffset(2)]
        public byte b2;

        [FieldOffset(3)]
        public byte b3;
    }

    private static readonly byte offset_0 = 0x30;
    private static readonly byte offset_A = 0x41;
    /// <summary>
    /// Subtracting offset_A16 maps the first uppercase letter to 10, continuing after the digit 9.
    /// </summary>
    private static readonly byte offset_A16 = (byte)(offset_A - 10);
    private static readonly byte offset_a = 0x61;
    private static readonly byte offset_a16 = (byte)(offset_a - 10);
}
