/*
 * Defines how captured flows are grouped, aged out and sent as NetFlow. FlowCache merges each
 * packet into an entry keyed by FlowCacheKey under one lock, and GetExpired removes and returns
 * the flows that are ready to send. FlowExportSender.GetExporter picks a sender from
 * FlowExportOptions.ExportEngine, and the sender packs a list of flows into UDP datagrams.
 * FlowCacheOptions bounds the cache size and the ageing limits that decide when a flow leaves the
 * cache.
 */
using System;
using System.Collections.Generic;
using Fenbelix.Sensor.Common;

namespace Fenbelix.Sensor.Export
{
    [Serializable]
    public class FlowExportOptions
    {
        public V9Template DefaultTemplate { get; set; }
        public FlowExportFormat ExportEngine { get; set; }
        // Handed on from Settings.DetectNextHopAddress; not kept in the settings XML.
        [System.Xml.Serialization.XmlIgnore] public bool DetectNextHop;

        public FlowExportOptions()
        {
            // The template is created on each construction, so every options object gets its own
            // template instance.
            DefaultTemplate = new V9Template(299);
            ExportEngine = FlowExportFormat.NetFlowV5;
        }
    }

    public abstract class FlowExportSender
    {
        protected UDPSender udpsender;
        public abstract void SendFlows(List<FlowCacheEntry> flows);

        public FlowExportSender(UDPSender udp)
        {
            this.udpsender = udp;
        }

        /// <summary>
        /// NetFlowV5 gets a v5 sender that carries the next-hop flag. NetFlowV9 and IPFIX share the
        /// v9 sender with the default template, and any other value throws NotSupportedException.
        /// </summary>
        public static FlowExportSender GetExporter(FlowExportOptions ExportOptions, UDPSender udpsender)
        {
            switch (ExportOptions.ExportEngine)
            {
                case FlowExportFormat.NetFlowV5:    return new v5FlowSender(udpsender) { DetectNextHop = ExportOptions.DetectNextHop };
                case FlowExportFormat.NetFlowV9:
                case FlowExportFormat.IPFIX:        return new v9FlowSender(udpsender, ExportOptions.DefaultTemplate);
                default: throw new NotSupportedException(String.Format("This version of NetFlow data are not supported. Version: {0}", ExportOptions.ExportEngine));
            }
        }

    }

    public class v5FlowSender : FlowExportSender
    {
        /// <summary>
        /// Caps how many flows go into one datagram.
        /// </summary>
        public readonly UInt32 MaxFlowsCount = 30;
        /// <summary>
        /// The generator and its packet buffer live as long as the sender and are reused for every
        /// datagram. The unchecked cast lets a negative TickCount wrap into UInt32 instead of
        /// throwing.
        /// </summary>
        private V5Netflow flowGenerator = new V5Netflow(5, unchecked((UInt32)Environment.TickCount), 1, 1);
        
        public bool DetectNextHop;
        public v5FlowSender(UDPSender udpsender) : base(udpsender) { }

        /// <summary>
        /// Flows are converted one by one and flushed every MaxFlowsCount entries. For example, 65
        /// flows go out as datagrams of 30, 30 and then 5 from the final call.
        /// </summary>
        public override void SendFlows(List<FlowCacheEntry> flows)
        {
            List<V5Entry> packets = new List<V5Entry>();
            foreach (FlowCacheEntry entry in flows)
            {
                V5Entry p = new V5Entry();

                p.srcAddr = entry.flowEntry.sourceIPv4Address;
                p.dstAddr = entry.flowEntry.destinationIPv4Address;
                p.nextHop = entry.flowEntry.ipNextHopIPv4Address;
                p.output = FlowBuilderHelpers.reverseByteOrder((UInt16)entry.flowEntry.egressInterface);
                p.input = FlowBuilderHelpers.reverseByteOrder((UInt16)entry.flowEntry.ingressInterface);
                p.pkts = entry.flowEntry.packetDeltaCount;
                p.octets = entry.flowEntry.octetDeltaCount;
                // Interfaces, times and ports are byte-swapped here before packing, while addresses
                // and counters are copied unchanged (V5Netflow swaps the counters).
                p.first = FlowBuilderHelpers.reverseByteOrder(entry.flowEntry.flowStartSysUpTime);
                p.last = FlowBuilderHelpers.reverseByteOrder(entry.flowEntry.flowEndSysUpTime);
                p.srcPort = FlowBuilderHelpers.reverseByteOrder(entry.flowEntry.sourceTransportPort);
                p.dstPort = FlowBuilderHelpers.reverseByteOrder(entry.flowEntry.destinationTransportPort);
                p.tcp_flags = entry.flowEntry.tcpControlBits;
                p.prot = entry.flowEntry.protocolIdentifier;
                p.tos = entry.flowEntry.ipClassOfService;
                // AS numbers are always sent as zero.
                p.src_as = 0;
                p.dst_as = 0;
                p.src_mask = entry.flowEntry.sourceIPv4PrefixLength;
                p.dst_mask = entry.flowEntry.destinationIPv4PrefixLength;

                packets.Add(p);
                if (packets.Count >= MaxFlowsCount)
                {
                    SendToCollector(packets);
                    // Clearing after the send lets the same list collect the next batch.
                    packets.Clear();
                }
            }
            SendToCollector(packets);
        }

        private void SendToCollector(List<V5Entry> packets)
        {
            // createPacket fills flowGenerator.packet and returns the number of bytes to send, so
            // only that prefix of the buffer goes out.
            UInt16 size = flowGenerator.createPacket(packets, DetectNextHop);
            udpsender.Send(flowGenerator.packet, size);
        }
    }

    /// <summary>
    /// Each IPv6 address is held as two Int64 halves. Two packets belong to the same flow only when
    /// all nine fields match.
    /// </summary>
    public struct FlowCacheKey
    {
        public Int64 sourceIPv6Address1;
        public Int64 sourceIPv6Address2;
        public Int64 destinationIPv6Address1;
        public Int64 destinationIPv6Address2;
        public UInt16 sourceTransportPort;
        public UInt16 destinationTransportPort;
        public Byte protocolIdentifier;
        public Byte ipClassOfService;
        public UInt32 ingressInterface;

        public override int GetHashCode()
        {
            // Only the second halves of the addresses and the two ports feed the hash. Keys that
            // differ only in protocol, class of service, interface or the first halves fall into
            // one bucket and are separated by Equals.
            return sourceIPv6Address2.GetHashCode()
                ^ destinationIPv6Address2.GetHashCode()
                ^ sourceTransportPort.GetHashCode()
                ^ destinationTransportPort.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            FlowCacheKey key = (FlowCacheKey)obj;
            return sourceIPv6Address1 == key.sourceIPv6Address1
                && sourceIPv6Address2 == key.sourceIPv6Address2
                && destinationIPv6Address1 == key.destinationIPv6Address1
                && destinationIPv6Address2 == key.destinationIPv6Address2
                && sourceTransportPort == key.sourceTransportPort
                && destinationTransportPort == key.destinationTransportPort
                && protocolIdentifier == key.protocolIdentifier
                && ipClassOfService == key.ipClassOfService
                && ingressInterface == key.ingressInterface;
        }
    }

    [Serializable]
    public class FlowCacheOptions
    {
        /// <summary>
        /// Flow count above which GetExpired flushes the whole cache, 150 by default.
        /// </summary>
        public Int32 CacheSize { get; set; }
        public Int32 CacheRevisionInterval { get; set; }

        /// <summary>
        /// These defaults bypass the setters' clamping but already lie inside the clamped ranges.
        /// </summary>
        private Int32 inactiveTimeLimit = 15;
        private Int32 activeTimeLimit = 1800;
        public FlowCacheOptions()
        {
            CacheSize = 150;
            CacheRevisionInterval = 5;
        }

        /// <summary>
        /// Clamped to 10..600, so a value of 5 is stored as 10 and 700 as 600. XmlSerializer goes
        /// through this setter, so values read from XML are clamped too.
        /// </summary>
        public Int32 InactiveTimeLimit
        {
            get { return inactiveTimeLimit; }
            set
            {
                if (value < 10)
                    inactiveTimeLimit = 10;
                else if (value > 600)
                    inactiveTimeLimit = 600;
                else
                    inactiveTimeLimit = value;
            }
        }

        /// <summary>
        /// Clamped to 60..3600, so 30 becomes 60 and 4000 becomes 3600.
        /// </summary>
        public Int32 ActiveTimeLimit
        {
            get { return activeTimeLimit; }
            set
            {
                if (value < 60)
                    activeTimeLimit = 60;
                else if (value > 60 * 60)
                    activeTimeLimit = 60 * 60;
                else
                    activeTimeLimit =  value;  
            }
        }
    }

    public class FlowCache
    {
        /// <summary>
        /// Guards every read and write of cache, because packets arrive and expiry runs through
        /// separate calls.
        /// </summary>
        private object SyncronizeLockObject = new object();
        private Dictionary<FlowCacheKey, FlowCacheEntry> cache = new Dictionary<FlowCacheKey, FlowCacheEntry>();
        private string LocalInterfaceMAC = "000000000000";       
        private FlowCacheOptions cacheOptions = new FlowCacheOptions();

        public FlowCache(string InterfaceMACAddress, FlowCacheOptions cacheOptions)
        {
            this.LocalInterfaceMAC = InterfaceMACAddress;
            this.cacheOptions = cacheOptions;
        }

        /// <summary>
        /// The entry is built outside the lock to keep the locked section short. A packet whose key
        /// already exists is merged into that entry through Update.
        /// </summary>
        public void UpdateCache(PacketDotNet.Packet packet, SharpPcap.PosixTimeval Timeval)
        {
            FlowCacheEntry cacheEntry = new FlowCacheEntry(packet, Timeval, LocalInterfaceMAC);
            lock (SyncronizeLockObject)
            {
                FlowCacheEntry existingEntry = null;
                if (cache.TryGetValue(cacheEntry.Key, out existingEntry))
                    existingEntry.Update(cacheEntry);
                else
                    cache.Add(cacheEntry.Key, cacheEntry);
            }
        }

        public void ClearCache()
        {
            lock (SyncronizeLockObject)
            {
                cache.Clear();
            }
        }

        public List<FlowCacheEntry> GetExpired()
        {
            lock (SyncronizeLockObject)
            {
                List<FlowCacheEntry> result;

                // Past the size limit the cache is emptied in one step whatever the entries' ages.
                // With the default of 150, a cache holding 151 flows returns all 151.
                if (cache.Count > cacheOptions.CacheSize)
                {
                    result = new List<FlowCacheEntry>(cache.Values);
                    cache.Clear();
                    return result;
                }
                else
                {
                    result = new List<FlowCacheEntry>();
                    List<FlowCacheKey> keysToremove = new List<FlowCacheKey>();
                    foreach (KeyValuePair<FlowCacheKey, FlowCacheEntry> pair in cache)
                    {
                        if (this.IsExpired(pair.Value))
                        {
                            result.Add(pair.Value);
                            keysToremove.Add(pair.Key);
                        }
                    }

                    // Keys are removed after the loop because a Dictionary cannot be changed while
                    // it is being enumerated.
                    foreach (FlowCacheKey key in keysToremove)
                        cache.Remove(key);

                    return result;
                }
            }
        }

        /// <summary>
        /// Limits are compared with a strict greater-than, so a flow whose time equals the limit
        /// stays cached. Any TCP RST or FIN seen ends the flow at once.
        /// </summary>
        private bool IsExpired(FlowCacheEntry entry)
        {
            if (entry.InactiveTime > cacheOptions.InactiveTimeLimit)
                return true;
            if (entry.ActiveTime > cacheOptions.ActiveTimeLimit)
                return true;
            if (entry.flowEntry.tcpRstTotalCount > 0 || entry.flowEntry.tcpFinTotalCount > 0)
                return true;
            return false;
        }
    }
}
