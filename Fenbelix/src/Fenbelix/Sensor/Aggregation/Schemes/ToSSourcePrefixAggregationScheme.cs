/*
 * Folds flow cache entries together by source prefix, prefix length, source AS, ingress interface
 * and ToS, holding one stored entry for each combination in the inherited cache. The constructor
 * sets up the template. Each added entry is keyed, then either stored or merged into its match.
 * Export hands back what the base class collects from that cache.
 */
using System.Collections.Generic;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    internal class ToSSourcePrefixAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSSourcePrefixAggregationScheme(AggregationSchemeOptions schemeOptions) : base(schemeOptions)
        {
            // Adds the template fields after the base constructor has run, before any entry can
            // arrive.
            InitDefaultTemplate();
        }

        private void InitDefaultTemplate()
        {
            schemeTemplate.AddField(FlowEntryItemType.ipClassOfService);
            schemeTemplate.AddField(FlowEntryItemType.sourceIPv4Prefix);
            schemeTemplate.AddField(FlowEntryItemType.sourceIPv4PrefixLength);
            schemeTemplate.AddField(FlowEntryItemType.bgpSourceAsNumber);
            schemeTemplate.AddField(FlowEntryItemType.ingressInterface);
            schemeTemplate.AddField(FlowEntryItemType.v9Flows);
            schemeTemplate.AddField(FlowEntryItemType.packetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.octetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.flowStartSysUpTime);
            schemeTemplate.AddField(FlowEntryItemType.flowEndSysUpTime);
        }

        public AggregationSchemeType SchemeType
        {
            get { return AggregationSchemeType.SourcePrefixToS; }
        }

        public V9Template FlowSetTemplate
        {
            get { return schemeTemplate; }
        }

        public void AddFlowCacheEntry(FlowCacheEntry entry)
        {
            string schemeKey = GetSchemeKey(entry);
            // The first entry for a key is stored whole. Its destination and port fields stay as
            // they were, even after entries with other values merge in.
            if (!cache.ContainsKey(schemeKey))
            {
                //add new entry to scheme cache
                cache.Add(schemeKey, entry);
            }
            else
            {
                //add to present sceme entry
                cache[schemeKey].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Flow, packet and byte counts accumulate. The end time is taken from the entry
                // added last, and the start time from the first.
                cache[schemeKey].flowEntry.v9_Flows += entry.flowEntry.v9_Flows;
                cache[schemeKey].flowEntry.packetDeltaCount += entry.flowEntry.packetDeltaCount;
                cache[schemeKey].flowEntry.octetDeltaCount += entry.flowEntry.octetDeltaCount;
            }
        }

        public List<FlowCacheEntry> GetEntriesToExport()
        {
            return GetExportEntries();
        }

        private string GetSchemeKey(FlowCacheEntry entry)
        {
            // For example, prefix 100, length 24, AS 65001, interface 2 and ToS 0 give
            // "100|24|65001|2|0". Entries with different destinations share one record.
            return string.Format("{0}|{1}|{2}|{3}|{4}", entry.flowEntry.sourceIPv4Prefix, entry.flowEntry.sourceIPv4PrefixLength, entry.flowEntry.bgpSourceAsNumber, entry.flowEntry.ingressInterface, entry.flowEntry.ipClassOfService);
        }
    }
}
