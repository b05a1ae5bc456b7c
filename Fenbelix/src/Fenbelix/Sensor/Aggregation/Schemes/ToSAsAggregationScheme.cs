using System.Collections.Generic;
using System.Linq;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// ToS AS Pairs Aggregation Scheme.
    /// Mirroring what routers have in theirs native aggregation schemes implementations.
    /// ToS Pairs Aggregation Scheme groups Flow Records by origin/destination AS pairs, input/output interface and ToS
    /// </summary>
    internal class ToSAsAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSAsAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// Unlike the other schemes, counters and timings come before the key fields here. The
        /// exported record uses this order.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
                 FlowEntryItemType.v9Flows,
                 FlowEntryItemType.packetDeltaCount,
                 FlowEntryItemType.octetDeltaCount,
                 FlowEntryItemType.flowStartSysUpTime,
                 FlowEntryItemType.flowEndSysUpTime,
                 FlowEntryItemType.ipClassOfService,
                 FlowEntryItemType.bgpSourceAsNumber,
                 FlowEntryItemType.bgpDestinationAsNumber,
                 FlowEntryItemType.ingressInterface,
                 FlowEntryItemType.egressInterface
            });
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.ASToS; } }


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
            // The key is the AS pair, both interfaces and the class of service. Prefixes and ports
            // are not part of it.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given, and later merges change that object.
            // Its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time is taken from whichever entry arrives last, so the order of adding
                // affects it.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Counts are summed. Flow counts of 1 and 1 give 2.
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
            // The class of service is last in the key but first among the key fields of the
            // template. The two orders need not match, because the key is only used for grouping.
            return string.Format(
                "{0}|{1}|{2}|{3}|{4}",
                entry.flowEntry.bgpSourceAsNumber,
                entry.flowEntry.bgpDestinationAsNumber,
                entry.flowEntry.ingressInterface,
                entry.flowEntry.egressInterface,
                entry.flowEntry.ipClassOfService
                );
        }
    }
}
