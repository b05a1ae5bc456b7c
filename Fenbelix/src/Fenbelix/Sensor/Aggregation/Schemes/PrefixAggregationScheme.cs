using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// Prefix Based Aggregation Scheme.
    /// Mirroring what routers have in their native aggregation schemes implementations.
    /// This scheme groups Flow Records by source/destination prefix, source/destination prefix length, source/destination AS number and source/destination interface
    /// </summary>
    public class PrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public PrefixAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// Key fields come first, then counters and timings. The exported record layout follows
        /// this order.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
                 FlowEntryItemType.sourceIPv4Prefix,
                 FlowEntryItemType.sourceIPv4PrefixLength,
                 FlowEntryItemType.destinationIPv4Prefix,
                 FlowEntryItemType.destinationIPv4PrefixLength,
                 FlowEntryItemType.bgpSourceAsNumber,
                 FlowEntryItemType.bgpDestinationAsNumber,
                 FlowEntryItemType.ingressInterface,
                 FlowEntryItemType.egressInterface,
                 FlowEntryItemType.v9Flows,
                 FlowEntryItemType.packetDeltaCount,
                 FlowEntryItemType.octetDeltaCount,
                 FlowEntryItemType.flowStartSysUpTime,
                 FlowEntryItemType.flowEndSysUpTime
            });
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.Prefix; } }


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
            // Both directions make up the key: prefixes, prefix lengths, AS numbers and both
            // interfaces. Traffic in the two directions of the same pair stays separate, because
            // source and destination hold fixed positions.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given, and later merges change that object.
            // Its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time is taken from the last entry added, so it depends on the order
                // entries are added.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flows, packets and bytes are summed. An entry with 2 flows added to one with 1
                // gives 3.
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
            // The key has eight '|'-separated fields, in the same order as the source and
            // destination fields of the template.
            return string.Format(
                "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}",
                entry.flowEntry.sourceIPv4Prefix,
                entry.flowEntry.sourceIPv4PrefixLength,
                entry.flowEntry.destinationIPv4Prefix,
                entry.flowEntry.destinationIPv4PrefixLength,
                entry.flowEntry.bgpSourceAsNumber,
                entry.flowEntry.bgpDestinationAsNumber,
                entry.flowEntry.ingressInterface,
                entry.flowEntry.egressInterface
                );
        }
    }
}
