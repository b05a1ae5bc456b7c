using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// ToS Destination Prefix Aggregation Scheme.
    /// Mirroring what routers have in major aggregation schemes implementations.
    /// ToS Destination Prefix Aggregation Scheme groups Flow Records by destination prefix, destination prefix length, BGP destination AS number, egress interface and ToS
    /// </summary>
    internal class ToSDestinationPrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSDestinationPrefixAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// The class of service is placed first, then the destination key fields, counters and
        /// timings.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
                 FlowEntryItemType.ipClassOfService,
                 FlowEntryItemType.destinationIPv4Prefix,
                 FlowEntryItemType.destinationIPv4PrefixLength,
                 FlowEntryItemType.bgpDestinationAsNumber,
                 FlowEntryItemType.egressInterface,
                 FlowEntryItemType.v9Flows,
                 FlowEntryItemType.packetDeltaCount,
                 FlowEntryItemType.octetDeltaCount,
                 FlowEntryItemType.flowStartSysUpTime,
                 FlowEntryItemType.flowEndSysUpTime
            });
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.DestinationPrefixToS; } }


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
            // The key is made of destination prefix, prefix length, destination AS, egress
            // interface and class of service. Two flows to one prefix with different
            // class-of-service values stay separate.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given. Later merges change that object, and
            // its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time comes from the last entry added, not the latest time seen.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flows, packets and bytes are summed. Byte counts of 1500 and 500 give 2000.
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
            return string.Format(
                "{0}|{1}|{2}|{3}|{4}",
                entry.flowEntry.destinationIPv4Prefix,
                entry.flowEntry.destinationIPv4PrefixLength,
                entry.flowEntry.bgpDestinationAsNumber,
                entry.flowEntry.egressInterface,
                entry.flowEntry.ipClassOfService
                );
        }
    }
}
