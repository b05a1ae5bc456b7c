/*
 * Turns one captured packet into a flow record and its lookup key, and merges later packets of the
 * same flow into it. The constructor reads the IP header, looks up IPv4 routes for prefixes,
 * interfaces and AS numbers, then reads the transport header. It builds the key from the 16-byte
 * form of both addresses plus ports, protocol, class of service and ingress interface. Update adds
 * a newer entry's counters, and the two time properties give the ages of the first and last packet
 * on the TickCount clock.
 */
using System;
using PacketDotNet;
using SharpPcap;
using RoutingTable;
using fsonar.common.Common;

namespace Fenbelix.Sensor.Export
{
    /// <summary>
    /// One flow in the cache: the record built from its packets and the key that finds it. Counters,
    /// ports and times are in host order, IPv4 addresses are their network bytes read into a uint.
    /// Times are milliseconds on the Environment.TickCount clock.
    /// </summary>
    public class FlowCacheEntry
    {
        public FlowEntry flowEntry;
        public FlowCacheKey Key;

        /// <summary>
        /// For example, with TickCount at 500000 and a packet captured 200 ms ago, both start and
        /// end time become 499800.
        /// </summary>
        public FlowCacheEntry(Packet packet, PosixTimeval Timeval, string localInterfaceMac)
        {
            IPPacket ip = packet.Extract<IPPacket>();
            EthernetPacket eth = packet as EthernetPacket;
            // The capture time is moved onto the TickCount clock that the senders' sysUpTime uses.
            flowEntry.flowStartSysUpTime = flowEntry.flowEndSysUpTime =
                (uint)(Environment.TickCount - (int)(DateTime.UtcNow - Timeval.Date).TotalMilliseconds);
            // Every counter starts at one packet, and start equals end, so the new entry is itself
            // a one-packet flow that Update can fold into an existing one.
            flowEntry.v9_Flows = 1;
            flowEntry.packetDeltaCount = 1;
            flowEntry.octetDeltaCount = (uint)ip.TotalLength;
            flowEntry.protocolIdentifier = (byte)ip.Protocol;
            flowEntry.ipVersion = (byte)ip.Version;
            // Direction is 1 when the Ethernet source address, as a string, equals
            // localInterfaceMac; non-Ethernet packets and all others get 0.
            flowEntry.flowDirection = (byte)(eth != null && eth.SourceHardwareAddress.ToString() == localInterfaceMac ? 1 : 0);
            byte[] src = ip.SourceAddress.GetAddressBytes(), dst = ip.DestinationAddress.GetAddressBytes();
            if (ip is IPv4Packet ip4)
            {
                flowEntry.ipClassOfService = (byte)ip4.TypeOfService;
                flowEntry.sourceIPv4Address = BitConverter.ToUInt32(src, 0);
                flowEntry.destinationIPv4Address = BitConverter.ToUInt32(dst, 0);
                // With no route the source prefix, ingress interface and AS fields keep their
                // defaults, and that default ingress interface then goes into the key.
                Route route = FindRoute(flowEntry.sourceIPv4Address);
                if (route != null)
                {
                    flowEntry.sourceIPv4Prefix = route.RouteIPv4Addresses.ForwardDestinationIP;
                    flowEntry.sourceIPv4PrefixLength = route.RouteIPv4Addresses.ForwardMaskLength;
                    flowEntry.ingressInterface = route.InterfaceIndex;
                    flowEntry.bgpSourceAsNumber = route.NextHopAS;
                }
                route = FindRoute(flowEntry.destinationIPv4Address);
                if (route != null)
                {
                    flowEntry.destinationIPv4Prefix = route.RouteIPv4Addresses.ForwardDestinationIP;
                    flowEntry.destinationIPv4PrefixLength = route.RouteIPv4Addresses.ForwardMaskLength;
                    flowEntry.egressInterface = route.InterfaceIndex;
                    flowEntry.bgpDestinationAsNumber = route.NextHopAS;
                }
                // The key reads 16 bytes from each array, so IPv4 addresses are converted first;
                // the IPv4 fields above keep the 4-byte values.
                src = FlowBuilderHelpers.IPv4ToIPv6(src);
                dst = FlowBuilderHelpers.IPv4ToIPv6(dst);
            }
            else
            {
                flowEntry.ipClassOfService = (byte)((IPv6Packet)ip).TrafficClass;
                flowEntry.sourceIPv6Address = src;
                flowEntry.destinationIPv6Address = dst;
            }

            TcpPacket tcp = packet.Extract<TcpPacket>();
            UdpPacket udp = packet.Extract<UdpPacket>();
            IcmpV4Packet icmp4 = packet.Extract<IcmpV4Packet>();
            IcmpV6Packet icmp6 = packet.Extract<IcmpV6Packet>();
            // Only the first match counts: TCP, then UDP, then ICMPv4, then ICMPv6; other
            // protocols leave the ports at their defaults.
            if (tcp != null)
            {
                flowEntry.sourceTransportPort = tcp.SourcePort;
                flowEntry.destinationTransportPort = tcp.DestinationPort;
                flowEntry.tcpControlBits = (byte)tcp.Flags;
                // FIN and RST count as 0 or 1 per packet, so the sums in Update give totals for
                // the flow.
                flowEntry.tcpFinTotalCount = tcp.Finished ? 1u : 0u;
                flowEntry.tcpRstTotalCount = tcp.Reset ? 1u : 0u;
            }
            else if (udp != null)
            {
                flowEntry.sourceTransportPort = udp.SourcePort;
                flowEntry.destinationTransportPort = udp.DestinationPort;
            }
            // ICMP type and code travel in the destination port, as NetFlow v5 carries them.
            else if (icmp4 != null)
                flowEntry.destinationTransportPort = flowEntry.icmpTypeCodeIPv4 = (ushort)icmp4.TypeCode;
            else if (icmp6 != null)
                flowEntry.destinationTransportPort = flowEntry.icmpTypeCodeIPv6 = (ushort)((byte)icmp6.Type << 8 | icmp6.Code);

            // Counters and times stay out of the key, so packets that differ only in size or time
            // share one entry, while a change of class of service starts a new flow.
            Key.sourceIPv6Address1 = BitConverter.ToInt64(src, 0);
            Key.sourceIPv6Address2 = BitConverter.ToInt64(src, 8);
            Key.destinationIPv6Address1 = BitConverter.ToInt64(dst, 0);
            Key.destinationIPv6Address2 = BitConverter.ToInt64(dst, 8);
            Key.sourceTransportPort = flowEntry.sourceTransportPort;
            Key.destinationTransportPort = flowEntry.destinationTransportPort;
            Key.protocolIdentifier = flowEntry.protocolIdentifier;
            Key.ipClassOfService = flowEntry.ipClassOfService;
            Key.ingressInterface = flowEntry.ingressInterface;
        }

        /// <summary>
        /// The route that covers the address, or null when none does or the table cannot be read.
        /// </summary>
        private static Route FindRoute(uint ip)
        {
            // A failed first fetch of the table leaves RouteCache empty, so the next lookup tries
            // again; here any exception just yields null.
            try
            {
                return RouteCache.GetRouteTableV4().GetRouteForIP(ip);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a later packet of the same flow.
        /// </summary>
        public void Update(FlowCacheEntry entry)
        {
            // Counts are summed and flags ORed, for example 0x02 then 0x10 give 0x12; the end time
            // is copied from entry without comparison, and start time, addresses and ports stay
            // unchanged.
            flowEntry.packetDeltaCount += entry.flowEntry.packetDeltaCount;
            flowEntry.octetDeltaCount += entry.flowEntry.octetDeltaCount;
            flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
            flowEntry.tcpControlBits |= entry.flowEntry.tcpControlBits;
            flowEntry.tcpFinTotalCount += entry.flowEntry.tcpFinTotalCount;
            flowEntry.tcpRstTotalCount += entry.flowEntry.tcpRstTotalCount;
        }

        /// <summary>
        /// Seconds since the flow's last packet.
        /// </summary>
        public int InactiveTime
        {
            // End time 499800 and TickCount 530000 give 30200 ms, truncated to 30 seconds.
            get { return (Environment.TickCount - (int)flowEntry.flowEndSysUpTime) / 1000; }
        }

        /// <summary>
        /// Seconds since the flow's first packet.
        /// </summary>
        public int ActiveTime
        {
            // Same arithmetic from the first packet's time, which Update never changes.
            get { return (Environment.TickCount - (int)flowEntry.flowStartSysUpTime) / 1000; }
        }
    }
}
