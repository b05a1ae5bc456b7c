using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// ToS Prefix Port Aggregation Scheme.
    /// Mirroring what routers have in major aggregation schemes implementations.
    /// ToS Prefix Port Aggregation Scheme groups Flow Records by source/destination prefix, source/destination prefix length, source/destination port, ingress/egress interface, ToS and protocol
    /// </summary>
    internal class ToSPrefixPortAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSPrefixPortAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// The class of service comes first and the protocol last among the key fields. Counters
        /// and timings follow.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
                FlowEntryItemType.ipClassOfService,
                FlowEntryItemType.sourceIPv4Prefix,
                FlowEntryItemType.sourceIPv4PrefixLength,
                FlowEntryItemType.destinationIPv4Prefix,
                FlowEntryItemType.destinationIPv4PrefixLength,
                FlowEntryItemType.sourceTransportPort,
                FlowEntryItemType.destinationTransportPort,
                FlowEntryItemType.ingressInterface,
                FlowEntryItemType.egressInterface,
                FlowEntryItemType.protocolIdentifier,
                FlowEntryItemType.v9Flows,
                FlowEntryItemType.packetDeltaCount,
                FlowEntryItemType.octetDeltaCount,
                FlowEntryItemType.flowStartSysUpTime,
                FlowEntryItemType.flowEndSysUpTime
            });
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.PrefixPort; } }


        public V9Template FlowSetTemplate
        {
            get
            {
                return this.schemeTemplate;
            }
        }


        /// <summary>
        /// Adds given flow cache entry to aggregation cache.
        /// If given entry matching entry currently in aggregation cache, then flows from entry added to cached entry instead
        /// </summary>
        /// <param name="entry"></param>
        public void AddFlowCacheEntry(FlowCacheEntry entry)
        {
            // This is the widest key: both prefixes and lengths, both ports, both interfaces, the
            // class of service and the protocol. AS numbers are not part of it.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given. Later merges change that object, and
            // its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time is taken from the last entry added, which can move it backwards if
                // entries arrive out of order.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flows, packets and bytes are summed. Flow counts of 4 and 1 give 5.
                cache[hashString].flowEntry.v9_Flows += entry.flowEntry.v9_Flows;
                cache[hashString].flowEntry.packetDeltaCount += entry.flowEntry.packetDeltaCount;
                cache[hashString].flowEntry.octetDeltaCount += entry.flowEntry.octetDeltaCount;
            }
        }


        public List<FlowCacheEntry> GetEntriesToExport()
        {
            //getting entries using default aggregation method
            return GetExportEntries();
        }


        private string GetSchemeKey(FlowCacheEntry entry)
        {
            // Ten fields are joined with '|'. The separator stops, for example, the port 80
            // followed by the interface 1 from matching the port 8 followed by the interface 01.
            return string.Format(
                "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}",
                entry.flowEntry.sourceIPv4Prefix,
                entry.flowEntry.sourceIPv4PrefixLength,
                entry.flowEntry.destinationIPv4Prefix,
                entry.flowEntry.destinationIPv4PrefixLength,
                entry.flowEntry.sourceTransportPort,
                entry.flowEntry.destinationTransportPort,
                entry.flowEntry.ingressInterface,
                entry.flowEntry.egressInterface,
                entry.flowEntry.ipClassOfService,
                entry.flowEntry.protocolIdentifier
                );
        }
    }
}
