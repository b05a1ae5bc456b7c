using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// Destination Prefix Aggregation Scheme.
    /// Mirroring what routers have in their native aggregation schemes implementations.
    /// Destination Prefix Aggregation Scheme groups Flow Records by destination prefix, destination prefix length, BGP destination AS number and egress interface
    /// </summary>
    public class DestinationPrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        /// <summary>
        /// The base class is built first, so the template and cache it sets up exist before the
        /// default fields are added.
        /// </summary>
        public DestinationPrefixAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// Key fields come first, then counters and timings. The exported record layout follows
        /// this order.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType> {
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


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.DestinationPrefix; } }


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
            // Only destination prefix, prefix length, destination AS and egress interface go into
            // the key. Entries that differ only in source fields or ports merge into one record.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is stored as given, not copied. Later merges change that
            // same object, and its start time is kept.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time is taken from whichever entry was added last, not the largest seen.
                // Adding entries out of order can move it backwards.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flows, packets and bytes are summed. Two entries with 3 and 5 packets give 8.
                cache[hashString].flowEntry.v9_Flows += entry.flowEntry.v9_Flows;
                cache[hashString].flowEntry.packetDeltaCount += entry.flowEntry.packetDeltaCount;
                cache[hashString].flowEntry.octetDeltaCount += entry.flowEntry.octetDeltaCount;
            }
        }


        /// <summary>
        /// Export selection is left to the base class.
        /// </summary>
        public List<FlowCacheEntry> GetEntriesToExport()
        {
            //getting entries using default aggregation method
            return GetExportEntries();
        }


        private string GetSchemeKey(FlowCacheEntry entry)
        {
            return string.Format(
                "{0}|{1}|{2}|{3}",
                entry.flowEntry.destinationIPv4Prefix,
                entry.flowEntry.destinationIPv4PrefixLength,
                entry.flowEntry.bgpDestinationAsNumber,
                entry.flowEntry.egressInterface
                );
        }
    }
}
