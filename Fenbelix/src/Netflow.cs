/*
 * Holds the state shared by NetFlow packet builders. The constructor stores the version, engine id
 * and uptime byte-swapped for the wire, keeps the sequence in host order, and allocates a
 * MAX_PACKET_SIZE buffer for subclasses to fill.
 */
using System;
using RoutingTable;

public abstract class Netflow
{
    protected ushort packet_size;
    protected netflow_header header;
    protected uint unix_nsecs;
    protected uint sequence;
    protected readonly uint eng_src_id;
    protected readonly uint sysUpTime;

    public static int MAX_PACKET_SIZE = 1500;
    public static int MAX_FLOWS = 30;

    public byte[] packet;

    public Netflow(ushort version, uint sysuptime, uint id, uint initial_sequence)
    {
        header.Version = FlowBuilderHelpers.reverseByteOrder(version);
        eng_src_id = FlowBuilderHelpers.reverseByteOrder(id);
        sysUpTime = FlowBuilderHelpers.reverseByteOrder(sysuptime);
        sequence = initial_sequence;
        packet = new byte[MAX_PACKET_SIZE];
    }
}
