/*
 * Pack = 1 lays the fields out back to back with no alignment gaps, so the struct's bytes follow
 * the 48-byte NetFlow v5 record, and pad1 and pad2 fill the record's padding slots.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// NetFlow v5 flow record, 48 bytes as sent, pads included.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct V5Entry
{
    public UInt32 srcAddr;
    public UInt32 dstAddr;
    public UInt32 nextHop;
    public UInt16 input;
    public UInt16 output;
    public UInt32 pkts;
    public UInt32 octets;
    public UInt32 first;
    public UInt32 last;
    public UInt16 srcPort;
    public UInt16 dstPort;
    public Byte pad1;
    public Byte tcp_flags;
    public Byte prot;
    public Byte tos;
    public UInt16 src_as;
    public UInt16 dst_as;
    public Byte src_mask;
    public Byte dst_mask;
    public UInt16 pad2;
}
