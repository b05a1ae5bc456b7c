using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// Source Prefix Aggregation Scheme.
    /// Mirroring what routers have in their native aggregation schemes implementations.
    /// Source Prefix Aggregation Scheme groups Flow Records by source prefix, source prefix length, BGP source AS number and ingress interface
    /// </summary>
    public class SourcePrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public SourcePrefixAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// Key fields come first, then counters and timings, in the order they are exported.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
                 FlowEntryItemType.sourceIPv4Prefix,
                 FlowEntryItemType.sourceIPv4PrefixLength,
                 FlowEntryItemType.bgpSourceAsNumber,
                 FlowEntryItemType.ingressInterface,
                 FlowEntryItemType.v9Flows,
                 FlowEntryItemType.packetDeltaCount,
                 FlowEntryItemType.octetDeltaCount,
                 FlowEntryItemType.flowStartSysUpTime,
                 FlowEntryItemType.flowEndSysUpTime
            });
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.SourcePrefix; } }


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
            // Source prefix, prefix length, source AS and ingress interface make up the key.
            // Destinations are folded together.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given, not copied. Later merges change it,
            // and its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time is that of the last entry added, which can be earlier than one
                // already seen.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flows, packets and bytes are summed. Packet counts of 3 and 5 give 8.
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
            // The fields are joined with '|', so the values on either side of a separator cannot
            // run together.
            return string.Format(
                "{0}|{1}|{2}|{3}",
                entry.flowEntry.sourceIPv4Prefix,
                entry.flowEntry.sourceIPv4PrefixLength,
                entry.flowEntry.bgpSourceAsNumber,
                entry.flowEntry.ingressInterface
                );
        }
    }
}
