/*
 * Groups flow cache entries by a nine-part key: source and destination prefix and length, BGP
 * source and destination AS, ingress and egress interface, and ToS. Entries sharing a key are
 * merged into the first one cached. The constructor fills the template, AddFlowCacheEntry merges
 * into the base class cache, and GetEntriesToExport hands off to the base class export routine.
 */
using System.Collections.Generic;
using System.Linq;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// ToS Prefix Aggregation Scheme.
    /// Mirroring what routers have in theirs native aggregation schemes implementations.
    /// ToS Prefix Aggregation Scheme groups Flow Records by prefix and interface, BGP AS and ToS
    /// </summary>
    public class ToSPrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSPrefixAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        private void InitDefaultTemplate()
        {
            // The template lists ToS first, then the grouping fields, then counters and timings;
            // the key string uses its own order, which only needs to stay consistent between
            // calls.
            schemeTemplate.AddField(FlowEntryItemType.ipClassOfService);
            schemeTemplate.AddField(FlowEntryItemType.sourceIPv4Prefix);
            schemeTemplate.AddField(FlowEntryItemType.sourceIPv4PrefixLength);
            schemeTemplate.AddField(FlowEntryItemType.destinationIPv4Prefix);
            schemeTemplate.AddField(FlowEntryItemType.destinationIPv4PrefixLength);
            schemeTemplate.AddField(FlowEntryItemType.bgpSourceAsNumber);
            schemeTemplate.AddField(FlowEntryItemType.bgpDestinationAsNumber);
            schemeTemplate.AddField(FlowEntryItemType.ingressInterface);
            schemeTemplate.AddField(FlowEntryItemType.egressInterface);
            schemeTemplate.AddField(FlowEntryItemType.v9Flows);
            schemeTemplate.AddField(FlowEntryItemType.packetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.octetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.flowStartSysUpTime);
            schemeTemplate.AddField(FlowEntryItemType.flowEndSysUpTime);
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.PrefixToS; } }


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
            // Entries that agree on all nine key fields give the same string, so two flows
            // differing only in port share one cache slot.
            var hashString = GetSchemeKey(entry);

            // On first sighting the incoming entry object itself is stored, so later merges change
            // that object.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // Only the end time is replaced, so the merged record keeps the first entry's
                // start time and the last added entry's end time; flows 100–200 then 150–300 give
                // 100–300.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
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
            // The pipe separator keeps adjacent fields apart: values 1 and 23 give "1|23" while 12
            // and 3 give "12|3", which plain concatenation would both turn into "123".
            return string.Format(
                "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}",
                entry.flowEntry.sourceIPv4Prefix,
                entry.flowEntry.sourceIPv4PrefixLength,
                entry.flowEntry.destinationIPv4Prefix,
                entry.flowEntry.destinationIPv4PrefixLength,
                entry.flowEntry.bgpSourceAsNumber,
                entry.flowEntry.bgpDestinationAsNumber,
                entry.flowEntry.ingressInterface,
                entry.flowEntry.egressInterface,
                entry.flowEntry.ipClassOfService
                );
        }
    }
}
