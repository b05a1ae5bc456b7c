using System;
using System.Runtime.InteropServices;

namespace RoutingTable
{
    /// <summary>
    /// dwNumEntries gives how many rows of table are valid.
    /// </summary>
    public struct MIB_IPFORWARDTABLE
    {
        public Int32 dwNumEntries; // Number of entries
        public MIB_IPFORWARDROW[] table;
    }

    /// <summary>
    /// Every field is marshalled as a 4-byte value, so each row takes 14 times 4 bytes, 56 in all.
    /// </summary>
    public struct MIB_IPFORWARDROW
    {
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardDest; // Destination IP network
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardMask; // Destination IP network mask
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardPolicy; // Route policy (Always 0 in this case)
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardNextHop; // Gateway to the destination network
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardIfIndex; // Interface index of the adapter that has access to the gateway
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardType; // Route type
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardProto; // How this gateway is know. What the router used to learn about this gateway
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardAge; // Time in seconds since this route was learned
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwForwardNextHopAS; // AS number of the next hop
        /// <summary>
        /// Metric fields are signed so the unused value of -1 can be stored.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public Int32 dwForwardMetric1; // Link speed or cost of using this link ( in most cases link speed )
        [MarshalAs(UnmanagedType.U4)]
        public Int32 dwForwardMetric2; // Unknown (set to -1)
        [MarshalAs(UnmanagedType.U4)]
        public Int32 dwForwardMetric3; // Unknown (set to -1)
        [MarshalAs(UnmanagedType.U4)]
        public Int32 dwForwardMetric4; // Unknown (set to -1)
        [MarshalAs(UnmanagedType.U4)]
        public Int32 dwForwardMetric5; // Unknown (set to -1)
    }

    /// <summary>
    /// The table field is an int and does not hold the rows themselves.
    /// </summary>
    public struct MIB_IPFORWARDTABLE2
    {
        public UInt64 dwNumEntries;
        public int table;
    }

    /// <summary>
    /// Sequential layout keeps the low 32 bits before the high 32 bits, as in a 64-bit identifier
    /// split in two.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LUID
    {
        public UInt32 LowPart;
        public Int32 HighPart;
    }
}
