using IntPtrExtensions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace RoutingTable
{
    #region API Imports

    /// <summary>
    /// Native imports for IP Helper API
    /// </summary>
    internal class NativeMethods
    {
        /// <summary>
        /// Gets the IPv4 routing table.
        /// </summary>
        /// <param name="pIpForwardTable">The buffer receiving the forward table.</param>
        /// <param name="pdwSize">Size of the buffer.</param>
        /// <param name="bOrder">if set to <c>true</c> the table is sorted.</param>
        /// <returns></returns>
        [DllImport("Iphlpapi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern Int32 GetIpForwardTable(
            byte[] pIpForwardTable,
            out Int32 pdwSize,
            bool bOrder
            );

        /// <summary>
        /// Gets the IPv4 and IPv6 routing table.
        /// </summary>
        /// <param name="Family">The address family. <see cref="System.Net.Sockets.AddressFamily"/></param>
        /// <param name="Table">A pointer to the route table.</param>
        /// <returns></returns>
        [DllImport("IpHlpApi.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        internal static extern int GetIpForwardTable2([MarshalAs(UnmanagedType.U2)]UInt16 Family, IntPtr Table);

        /// <summary>
        /// Frees a table that GetIpForwardTable2 allocated.
        /// </summary>
        [DllImport("IpHlpApi.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        internal static extern void FreeMibTable(IntPtr Memory);

        /// <summary>
        /// Gets determines the best route for a given IP destination.
        /// </summary>
        /// <param name="dwDestAddr">IP destination address.</param>
        /// <param name="dwSourceAddr">IP source address.</param>
        /// <param name="pBestRoute">Pointer to the appropriate route entry.</param>
        /// <returns></returns>
        [DllImport("IpHlpApi.dll", CallingConvention = CallingConvention.Winapi, ExactSpelling = true)]
        internal static extern int GetBestRoute([MarshalAs(UnmanagedType.U4)] Int32 dwDestAddr, [MarshalAs(UnmanagedType.U4)] Int32 dwSourceAddr, IntPtr pBestRoute);
    }

    /// <summary>
    /// The MIB_IPFORWARDTABLE_ROW2 structure contains information about an IP route entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MIB_IPFORWARDTABLE_ROW2
    {
        /// <summary>
        /// Field sizes follow the native row layout; the whole struct size decides the stride used
        /// when walking the table.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] InterfaceLuid;

        public UInt32 InterfaceIndex;

        /// <summary>
        /// Holds a socket-address union: family in bytes 0-1, the IPv4 address at offset 4, the
        /// IPv6 address at offset 8, and the prefix length at byte 28.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] DestinationPrefix;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 28)]
        public byte[] NextHop;

        public byte SitePrefixLength;
        public UInt32 ValidLifetime;
        public UInt32 PreferredLifetime;
        public UInt32 Metric;
        public UInt32 Protocol;
        // The native flags are one-byte BOOLEANs, so the row is 104 bytes as natively and
        // Increment steps to the next row correctly.
        [MarshalAs(UnmanagedType.U1)] public bool Loopback;
        [MarshalAs(UnmanagedType.U1)] public bool AutoconfigureAddress;
        [MarshalAs(UnmanagedType.U1)] public bool Publish;
        [MarshalAs(UnmanagedType.U1)] public bool Immortal;
        public UInt32 Age;
        public UInt32 Origin;

        /// <summary>
        /// Gets destination prefix address family.
        /// </summary>
        /// <returns>The AddressFamily.</returns>
        public ProtocolFamily DestinationPrefixFamily()
        {
            // The family is read as a little-endian short from the first two bytes.
            return ((ProtocolFamily)BitConverter.ToInt16(this.DestinationPrefix, 0));
        }

        /// <summary>
        /// Gets destination prefix address.
        /// </summary>
        /// <returns>Destination prefix address</returns>
        public string DestinationPrefixAddress()
        {
            switch (this.DestinationPrefixFamily())
            {
                case ProtocolFamily.InterNetwork:
                    return (new IPAddress(this.GetDestinationPrefixIPAddress(ProtocolFamily.InterNetwork)).ToString());
                case ProtocolFamily.InterNetworkV6:
                    return (new IPAddress(this.GetDestinationPrefixIPAddress(ProtocolFamily.InterNetworkV6)).ToString());
                default:
                    return (string.Empty);
            }
        }

        /// <summary>
        /// Gets destination prefix address length.
        /// </summary>
        /// <returns>Destination prefix address length</returns>
        public byte DestinationPrefixLength()
        {
            // Byte 28 follows the 28-byte address union and holds the prefix length.
            return (this.DestinationPrefix[28]);
        }

        /// <summary>
        /// Gets next hop address family.
        /// </summary>
        /// <returns>The AddressFamily.</returns>
        public ProtocolFamily NextHopFamily()
        {
            return ((ProtocolFamily)BitConverter.ToInt16(this.NextHop, 0));
        }

        /// <summary>
        /// Gets next hop address.
        /// </summary>
        /// <returns>The next hop destination address.</returns>
        public string NextHopAddress()
        {

            ProtocolFamily family = this.NextHopFamily();

            if (family == ProtocolFamily.InterNetwork)
            {
                // IPv4 bytes sit at offset 4, after the family and port.
                return (string.Format("{0}.{1}.{2}.{3}",
                    this.NextHop[4],
                    this.NextHop[5],
                    this.NextHop[6],
                    this.NextHop[7]));
            }
            else if (family == ProtocolFamily.InterNetworkV6)
            {
                // IPv6 text is written with every group in full, e.g. "FE80:0000:...", without
                // zero compression.
                return (string.Format("{0:X2}{1:X2}:{2:X2}{3:X2}:{4:X2}{5:X2}:{6:X2}{7:X2}:{8:X2}{9:X2}:{10:X2}{11:X2}:{12:X2}{13:X2}:{14:X2}{15:X2}",
                     this.NextHop[8],
                     this.NextHop[9],
                     this.NextHop[10],
                     this.NextHop[11],
                     this.NextHop[12],
                     this.NextHop[13],
                     this.NextHop[14],
                     this.NextHop[15],
                     this.NextHop[16],
                     this.NextHop[17],
                     this.NextHop[18],
                     this.NextHop[19],
                     this.NextHop[20],
                     this.NextHop[21],
                     this.NextHop[22],
                     this.NextHop[23]));
            }

            return ("");


        }

        /// <summary>
        /// Returns null for families other than IPv4 and IPv6; callers wrapping the result in
        /// IPAddress will throw then.
        /// </summary>
        private byte[] GetIPAddressFromBuffer(ProtocolFamily family, byte[] source)
        {
            byte[] dest = null;

            if (family == ProtocolFamily.InterNetwork)
            {
                dest = new byte[4];
                Buffer.BlockCopy(source, 4, dest, 0, 4);
            }
            else if (family == ProtocolFamily.InterNetworkV6)
            {
                dest = new byte[16];
                Buffer.BlockCopy(source, 8, dest, 0, 16);
            }

            return (dest);
        }

        public byte[] GetDestinationPrefixIPAddress(ProtocolFamily family)
        {
            return (GetIPAddressFromBuffer(family, this.DestinationPrefix));
        }

        public byte[] GetNextHopIPAddress(ProtocolFamily family)
        {
            return (GetIPAddressFromBuffer(family, this.NextHop));
        }
    }

    #endregion

    public class RouteTableApi
    {
        /// <summary>
        /// The first call uses a 20000-byte buffer. If it fails, the size is reported back and the
        /// call is retried once with that size.
        /// </summary>
        public static RouteTable GetRouteTable()
        {
            //Initialize variables
            Int32 buffer = 20000;
            byte[] bTable = new byte[buffer];

            //Get first part of contents
            if (NativeMethods.GetIpForwardTable(bTable, out buffer, true) != 0)
            {
                //Replay to get the rest
                bTable = new byte[buffer];
                if (NativeMethods.GetIpForwardTable(bTable, out buffer, true) != 0)
                    throw new Exception("IPHlpApiHelper: Error on call 2");
            }

            List<MIB_IPFORWARDROW> rows = new List<MIB_IPFORWARDROW>();

            // Pinning keeps the buffer from moving while rows are read through a raw pointer.
            GCHandle h = GCHandle.Alloc(bTable, GCHandleType.Pinned);

            try
            {
                IntPtr addrHandle = h.AddrOfPinnedObject();

                //Jump the fist 4 bytes wich is the number of rows
                addrHandle = addrHandle.Increment(4);

                // The row count is the table's first 4 bytes.
                Int32 routeRows = BitConverter.ToInt32(bTable, 0);

                //Loop the neccesary times.
                for (int i = 0; i < routeRows; i++)
                {
                    //Read the curring MIB_IPFORWARDROW piecie 

                    MIB_IPFORWARDROW row = addrHandle.ElementAt<MIB_IPFORWARDROW>();
                    rows.Add(row);

                    //Increment the pointer
                    addrHandle = addrHandle.Increment<MIB_IPFORWARDROW>();
                }
            }
            finally
            {
                // The pin is released even when reading a row throws; the error goes to the caller.
                h.Free();
            }

            RouteTable retTable = new RouteTable();

            foreach (var item in rows)
            {
                Route route = new Route();

                IPv4RouteAddresses addresses = new IPv4RouteAddresses();

                addresses.ForwardDestinationIP = item.dwForwardDest;
                addresses.ForwardDestinationSubnetMask = item.dwForwardMask;
                addresses.NextHopIP = item.dwForwardNextHop;

                route.IPProtocolFamily = ProtocolFamily.InterNetwork;
                route.RouteAddresses = addresses;
                route.NextHopAS = item.dwForwardNextHopAS;
                route.InterfaceIndex = item.dwForwardIfIndex;
                route.Protocol = item.dwForwardProto;
                route.Type = item.dwForwardType;
                route.Metric = item.dwForwardMetric1;

                retTable.Add(route);
            }

            return (retTable);
        }

        /// <summary>
        /// Returns null on any failure.
        /// </summary>
        public static RouteTable GetRouteTableV6()
        {
            GCHandle h = new GCHandle();
            try
            {
                RouteTable table = new RouteTable();

                // "allocate" 30000 bytes
                h = GCHandle.Alloc(new byte[30000], GCHandleType.Pinned);

                // get the pointer
                IntPtr tablePtr = h.AddrOfPinnedObject();

                // get the route table
                NativeMethods.GetIpForwardTable2((UInt16)AddressFamily.InterNetworkV6, tablePtr);
                // Reads a 64-bit pointer from the buffer, so this path assumes a 64-bit process.
                IntPtr tablePtrValue = new IntPtr(Marshal.ReadInt64(tablePtr, 0));

                // read the table
                MIB_IPFORWARDTABLE2 rowTable = tablePtrValue.ElementAt<MIB_IPFORWARDTABLE2>();

                // move to start of entries
                IntPtr rowPtr = tablePtrValue.Increment(8);

                // iterate the entries
                for (ulong i = 0; i < rowTable.dwNumEntries; i++)
                {
                    MIB_IPFORWARDTABLE_ROW2 row = rowPtr.ElementAt<MIB_IPFORWARDTABLE_ROW2>();
                    rowPtr = rowPtr.Increment<MIB_IPFORWARDTABLE_ROW2>();

                    if (row.DestinationPrefixFamily() == ProtocolFamily.InterNetworkV6)
                    {
                        Route entry = new Route();

                        IPv6RouteAddresses addresses = new IPv6RouteAddresses();

                        addresses.ForwardDestinationIP = row.GetDestinationPrefixIPAddress(ProtocolFamily.InterNetworkV6);
                        addresses.ForwardMaskLength = row.DestinationPrefixLength();
                        addresses.NextHopIP = row.GetNextHopIPAddress(ProtocolFamily.InterNetworkV6);

                        entry.IPProtocolFamily = ProtocolFamily.InterNetworkV6;
                        entry.RouteAddresses = addresses;
                        entry.NextHopAS = 0;
                        entry.InterfaceIndex = row.InterfaceIndex;
                        entry.Protocol = row.Protocol;
                        entry.Type = 0;
                        entry.Metric = (int)row.Metric;

                        table.Add(entry);
                    }
                    else if (row.DestinationPrefixFamily() == ProtocolFamily.InterNetwork)
                    {
                        // IPv4 rows are decoded but not added, so the returned table holds only
                        // IPv6 routes.
                        IPv4RouteAddresses addresses = new IPv4RouteAddresses();
                        addresses.ForwardDestinationIP = FlowBuilderHelpers.BytesToUInt32(row.GetDestinationPrefixIPAddress(ProtocolFamily.InterNetwork), 0);
                        addresses.NextHopIP = FlowBuilderHelpers.BytesToUInt32(row.GetNextHopIPAddress(ProtocolFamily.InterNetwork), 0);
                    }
                }

                // release the table
                NativeMethods.FreeMibTable(tablePtrValue);

                return (table);
            }
            catch (System.Exception)
            {
                return (null);
            }
            finally
            {
                // release the pointer
                if (h.IsAllocated)
                    h.Free();
            }
        }

        /// <summary>
        /// IPv4 only: the first four bytes of the address become the lookup key, kept in network
        /// byte order.
        /// </summary>
        public static MIB_IPFORWARDROW GetBestRoute(string dst)
        {
            return (GetBestRoute(IPAddress.Parse(dst)));
        }
        public static MIB_IPFORWARDROW GetBestRoute(IPAddress dst)
        {
            return (GetBestRoute(BitConverter.ToInt32(dst.GetAddressBytes(), 0)));
        }
        /// <summary>
        /// The source address is 0; a failed lookup, such as no route to the destination, returns an
        /// empty row.
        /// </summary>
        public static MIB_IPFORWARDROW GetBestRoute(Int32 ip)
        {
            IntPtr ptr = IntPtr.Zero;

            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MIB_IPFORWARDROW)));
                if (NativeMethods.GetBestRoute(ip, 0, ptr) != 0)
                    return new MIB_IPFORWARDROW();
                return (MIB_IPFORWARDROW)Marshal.PtrToStructure(ptr, typeof(MIB_IPFORWARDROW));
            }
            finally
            {
                if (ptr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
        }
    }

    /// <summary>
    /// Generic Container for an Route Destination Address.
    /// </summary>
    public interface IRouteAddresses
    {

        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address as numeric</param>
        /// <returns></returns>
        bool IsRouteValidForIP(uint ip);


        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address as bytes</param>
        /// <returns></returns>
        bool IsRouteValidForIP(byte[] ip);

    }

    /// <summary>
    /// IPv4 Container for an Route Destination Address.
    /// </summary>
    public class IPv4RouteAddresses : IRouteAddresses
    {
        private UInt32 forwardDestinationIP;
        private UInt32 forwardDestinationSubnetMask;

        /// <summary>
        /// The intermediate destination to which the packet is sent. 
        /// </summary>
        public UInt32 NextHopIP { get; set; }

        /// <summary>
        /// The IPv4 destination address for the route prefix. If this value is 0, this is a default route.Otherwise, the relationship of this value and ForwardDestinationMask member defines the prefix for the route here defined, where this value must not have any bits in the host portion of the address. 
        /// </summary>
        public UInt32 ForwardDestinationIP
        {
            get { return forwardDestinationIP; }
            set { forwardDestinationIP = value; }
        }

        /// <summary>
        /// The IPv4 subnet mask for the route prefix. If the ForwardDestination member are 0, this member is also 0 and applies to the default route. For any other value of ForwardDestinationIP, the relationship of this value and ForwardDestinationIP defines the prefix for the route where this value must not have any bits in the host portion of the address.
        /// </summary>
        public UInt32 ForwardDestinationSubnetMask
        {
            get { return forwardDestinationSubnetMask; }
            set { forwardDestinationSubnetMask = value; }
        }

        public byte ForwardMaskLength
        {
            get
            {
                // Counts the mask's set bits, e.g. 255.255.255.128 gives 25.
                return ((byte)Convert.ToString(this.forwardDestinationSubnetMask, 2).Replace("0", "").Length);
            }
        }

        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address numeric</param>
        /// <returns></returns>
        public bool IsRouteValidForIP(uint ip)
        {
            // Matches when the masked destination equals the route prefix; 0/0 matches every
            // address. Both values must be in the same byte order.
            return ((ip & this.forwardDestinationSubnetMask) == this.forwardDestinationIP);
        }


        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address as bytes</param>
        /// <returns></returns>
        public bool IsRouteValidForIP(byte[] ip)
        {
            return (false);
        }

        public override string ToString()
        {
            return (string.Format("{0,15} {1,15} {2,15}",
                new IPAddress(this.ForwardDestinationIP),
                new IPAddress(this.ForwardDestinationSubnetMask),
                new IPAddress(this.NextHopIP)));
        }
    }

    public class IPv6RouteAddresses : IRouteAddresses
    {       
        private byte[] forwardDestinationIP = new byte[16];
        private byte[] forwardDestinationSubnetMask = new byte[16];
        private byte forwardDestinationSubnetMaskLength = 128;
        private byte[] nextHopIP = new byte[16];

        /// <summary>
        /// The IPv6 destination address for the route prefix. If this value is 0, this is a default route.Otherwise, the relationship of this value and ForwardDestinationMask member defines the prefix for the route here defined, where this value must not have any bits in the host portion of the address. 
        /// </summary>
        public byte[] ForwardDestinationIP
        {
            get { return forwardDestinationIP; }
            set { forwardDestinationIP = value; }
        }

        /// <summary>
        /// The IPv6 prefix length for the route prefix. If the ForwardDestination member are 0, this member is also 0 and applies to the default route. For any other value of ForwardDestinationIP, the relationship of this value and ForwardDestinationIP defines the prefix for the route where this value must not have any bits in the host portion of the address.
        /// </summary>
        public byte ForwardMaskLength
        {
            get { return forwardDestinationSubnetMaskLength; }
            // Rebuilds the 16-byte mask from the length, e.g. 52 sets 6 full bytes and 0xF0 in the
            // seventh. Values above 128 index past the array.
            set
            {
                this.forwardDestinationSubnetMaskLength = value;

                int octets = value / 8;

                for (int i = 0; i < octets; i++)
                {
                    this.forwardDestinationSubnetMask[i] = 0xFF;
                }

                if (octets < 16)
                {
                    int moreBits = value % 8;
                    // Shifting 0xFF left by 8 - bits leaves the top bits set; with 0 extra bits
                    // the shift of 8 gives 0.
                    byte lastOctet = (byte)(0xFF << (8 - moreBits));
                    this.forwardDestinationSubnetMask[octets] = lastOctet;

                    for (int i = octets + 1; i < 16; i++)
                    {
                        this.forwardDestinationSubnetMask[i] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The intermediate destination to which the packet is sent. 
        /// </summary>
        public byte[] NextHopIP
        {
            get { return nextHopIP; }
            set { nextHopIP = value; }
        }

        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address</param>
        /// <returns></returns>
        public bool IsRouteValidForIP(uint ip)
        {
            return (false);
        }


        /// <summary>
        /// Determine if the current route address is valid for a given destination
        /// </summary>
        /// <param name="ip">The destination IP address</param>
        /// <returns></returns>
        public bool IsRouteValidForIP(byte[] ip)
        {
            // The route matches when every masked byte equals the prefix; ip must have at least 16
            // bytes.
            for (int i = 0; i < 16; i++)
            {
                if ((ip[i] & forwardDestinationSubnetMask[i]) != (forwardDestinationIP[i]))
                    return (false);
            }

            return (true);
        }


        public override string ToString()
        {

            return (string.Format("{0,39}/{1,-3}  {2,-39}",
                    FlowBuilderHelpers.BytesToIPString(this.forwardDestinationIP),
                    this.forwardDestinationSubnetMaskLength.ToString(),
                    FlowBuilderHelpers.BytesToIPString(this.nextHopIP)));
        }
    }

    public class Route
    {
        uint interfaceIndex;

        public IRouteAddresses RouteAddresses
        {
            set { addresses = value; }
        }

        public IPv4RouteAddresses RouteIPv4Addresses
        {
            get { return(addresses as IPv4RouteAddresses); }
        }

        /// <summary>
        /// Returns a fresh default (::/128) when the route holds IPv4 addresses, so IPv4 routes
        /// never match an IPv6 lookup.
        /// </summary>
        public IPv6RouteAddresses RouteIPv6Addresses
        {
            get
            {
                IPv6RouteAddresses ipv6 = addresses as IPv6RouteAddresses;
                if (ipv6 == null)
                {
                    ipv6 = new IPv6RouteAddresses { ForwardMaskLength = 128 };
                }

                return (ipv6);
            }
        }

        public ProtocolFamily IPProtocolFamily
        {
            get { return protocolFamily; }
            set { protocolFamily = value; }
        }

        public uint InterfaceIndex
        {
            get { return interfaceIndex; }
            set { interfaceIndex = value; }
        }

        public System.Int32 Metric
        {
            get { return metric; }
            set { metric = value; }
        }

        public UInt32 Type
        {
            get { return type; }
            set { type = value; }
        }

        public UInt32 Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        uint nextHopAS;

        public uint NextHopAS
        {
            get { return nextHopAS; }
            set { nextHopAS = value; }
        }
        ProtocolFamily protocolFamily = ProtocolFamily.InterNetwork;
        System.Int32 metric = -1;
        UInt32 type = 1;
        UInt32 protocol = 1;
        IRouteAddresses addresses = new IPv4RouteAddresses
        {
            ForwardDestinationIP = 0,
            ForwardDestinationSubnetMask = 0,
            NextHopIP = 0
        };

        /// <summary>
        /// Gets a printable representation of the route.
        /// </summary>
        /// <returns></returns>
        public String GetPrintableString()
        {
            return (
                String.Format("{0,-3} {1} {2,-3}",
                interfaceIndex,
                addresses.ToString(),
                metric)
                );
        }
    }

    public class RouteTable : ICloneable
    {
        List<Route> m_routes = new List<Route>();

        public List<Route> Routes
        {
            get { return (m_routes); }
        }

        public Route this[int index]
        {
            get
            {
                lock (m_routes)
                {
                    if (index < m_routes.Count)
                    {
                        return (m_routes[index]);
                    }
                    else
                    {
                        throw (new System.IndexOutOfRangeException());
                    }
                }
            }
        }

        public void Add(Route item)
        {
            lock (m_routes)
            {
                m_routes.Add(item);
            }
        }

        public void AddRange(List<Route> items)
        {
            lock (m_routes)
            {
                if (items != null)
                {
                    m_routes.AddRange(items);
                }
            }
        }

        public void Clear()
        {
            lock (m_routes)
            {
                m_routes.Clear();
            }
        }

        /// <summary>
        /// Gets a route for the given destination IP.
        /// </summary>
        /// <param name="ip">The destination IP as binary directional number</param>
        /// <returns>A valid IRoute if any, null otherwise</returns>
        /// <remarks>The longest prefix is used to select the route, then the metric - lower is better.</remarks>
        /// <remarks>http://msdn.microsoft.com/en-us/library/aa372276(VS.85).aspx</remarks>
        public Route GetRouteForIP(uint ip)
        {
            SortedList<long, Route> routes = new SortedList<long, Route>();

            foreach (Route route in this.m_routes)
            {
                // RouteIPv4Addresses is null for IPv6 routes, which are skipped.
                if (route.RouteIPv4Addresses != null && route.RouteIPv4Addresses.IsRouteValidForIP(ip))
                {
                    long key = ((long)(32 - route.RouteIPv4Addresses.ForwardMaskLength) << 32) + route.Metric;
                    if (!routes.ContainsKey(key))
                    {
                        routes.Add(key, route);
                    }
                }
            }

            return (routes.Count > 0 ? routes.Values[0] : null);
        }

        public Route GetRouteForIP(byte[] ip)
        {
            SortedList<int, Route> routes = new SortedList<int, Route>();

            foreach (Route route in this.m_routes)
            {
                if (route.RouteIPv6Addresses.IsRouteValidForIP(ip))
                {
                    if (!routes.ContainsKey(route.Metric))
                    {
                        routes.Add(route.Metric, route);
                    }
                }
            }

            // Unlike the IPv4 lookup, a miss returns a default route instead of null.
            if (routes.Count > 0)
            {
                return (routes.Values[0]);
            }

            return (new Route());
        }


        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy as object of this instance.
        /// </summary>
        /// <returns>A new object.</returns>
        public object Clone()
        {
            // Copies only the list; the Route objects inside are shared with the original.
            return (new RouteTable { m_routes = new List<Route>(this.m_routes) });
        }

        #endregion
    }

}
