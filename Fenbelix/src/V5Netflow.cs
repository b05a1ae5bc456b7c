/*
 * Builds NetFlow v5 export packets in the inherited buffer. createPacket stamps the header with
 * the current UTC time, tick-count uptime, flow count and sequence, then copies the header in and
 * appends each flow record after it. It returns the number of bytes used. The sequence advances by
 * the flow count on each call, so packets must be built in send order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using RoutingTable;

public class V5Netflow : Netflow
{
    private static DateTime UNIX_START_DATETIME = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    private V5Header v5header;

    public V5Netflow(ushort version, uint sysuptime, uint id, uint initial_sequence) : 
        base(version, sysuptime, id, initial_sequence)
    {
        v5header.header = header;
        // Each packet replaces this with the current uptime in network order (createPacket).
        v5header.sysUptime = sysuptime;
    }

    public ushort createPacket(List<V5Entry> flows, bool DetectNextHop)
    {
        int i, V5HeaderSize, V5EntrySize, offset;

        DateTime now = DateTime.Now;
        now = now.ToUniversalTime();

        TimeSpan ts = now.Subtract(UNIX_START_DATETIME);

        // Whole seconds, and the nanoseconds past them.
        v5header.unix_secs = FlowBuilderHelpers.reverseByteOrder((uint)ts.TotalSeconds);
        // Ticks are 100 ns, so the leftover ticks times 100 give nanoseconds: 0.25 s past the
        // second is 2,500,000 ticks, or 250,000,000 ns.
        v5header.unix_nsecs = FlowBuilderHelpers.reverseByteOrder((uint)(ts.Ticks % TimeSpan.TicksPerSecond * 100));
        // The flows' times are milliseconds on this clock.
        v5header.sysUptime = FlowBuilderHelpers.reverseByteOrder((uint)Environment.TickCount);

        v5header.header.Count = FlowBuilderHelpers.reverseByteOrder((ushort)flows.Count);

        // The header carries the sequence before this packet's flows; after 30 flows, a sequence
        // of 10 becomes 40 for the next packet.
        v5header.flow_sequence = FlowBuilderHelpers.reverseByteOrder(this.sequence);
        this.sequence += (uint)flows.Count;

        V5HeaderSize = Marshal.SizeOf(typeof(V5Header));
        V5EntrySize = Marshal.SizeOf(typeof(V5Entry));

        IntPtr headerPtr = Marshal.AllocHGlobal(V5HeaderSize);
        // Marshalling to unmanaged memory and copying back into packet produces the structure's
        // wire layout.
        Marshal.StructureToPtr(this.v5header, headerPtr, true);
        Marshal.Copy(headerPtr, this.packet, 0, V5HeaderSize);
        Marshal.FreeHGlobal(headerPtr);

        offset = V5HeaderSize;

        foreach (V5Entry item in flows)
        {
            // This is a struct copy, so the swaps below leave the caller's list unchanged.
            V5Entry item_copy = item;

            // Only pkts and octets are swapped here; every other field is copied as given.
            item_copy.pkts = FlowBuilderHelpers.reverseByteOrder(item_copy.pkts);
            item_copy.octets = FlowBuilderHelpers.reverseByteOrder(item_copy.octets);

            if (DetectNextHop)
            {
                // dstAddr's bytes are reinterpreted as an Int32 for the lookup; a failed lookup
                // returns an empty row, so nextHop becomes zero.
                item_copy.nextHop = RouteTableApi.GetBestRoute(BitConverter.ToInt32(BitConverter.GetBytes(item_copy.dstAddr), 0)).dwForwardNextHop;
            }

            IntPtr ptr = Marshal.AllocHGlobal(V5EntrySize);
            Marshal.StructureToPtr(item_copy, ptr, true);
            Marshal.Copy(ptr, this.packet, offset, V5EntrySize);
            Marshal.FreeHGlobal(ptr);

            offset += V5EntrySize;
        }

        // The length is the header size plus one entry size per flow.
        return ((ushort)offset);
    }

    public ushort createPacket(List<V5Entry> flows)
    {
        return (createPacket(flows, false));
    }
}
