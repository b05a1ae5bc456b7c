/*
 * Merges flow cache entries that share protocol, source port, destination port and ToS into one
 * stored entry for each combination, and exposes them with a template of exported fields. The
 * constructor fills the inherited template. AddFlowCacheEntry turns each entry into a string key,
 * then either stores the entry in the inherited cache or adds its counters into the entry already
 * held under that key. GetEntriesToExport passes on whatever the base class gathers.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// ToS-Sw-Dp aggregate
    /// ipClassOfService
    /// protocolIdentifier
    /// sourceTransportPort 
    /// destinationTransportPort 
    /// v9_Flows 
    /// packetDeltaCount 
    /// octetDeltaCount
    /// </summary>
    internal class ToSProtocolPortAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ToSProtocolPortAggregationScheme(AggregationSchemeOptions schemeOptions) : base(schemeOptions)
        {
            // Runs after the base constructor, so the inherited template object is already in
            // place when the fields are added.
            InitDefaultTemplate();
        }

        private void InitDefaultTemplate()
        {
            schemeTemplate.AddFieldsRange(new List<FlowEntryItemType>
            {
                FlowEntryItemType.ipClassOfService,
                FlowEntryItemType.protocolIdentifier,
                FlowEntryItemType.sourceTransportPort,
                FlowEntryItemType.destinationTransportPort,
                FlowEntryItemType.v9Flows,
                FlowEntryItemType.packetDeltaCount,
                FlowEntryItemType.octetDeltaCount,
                FlowEntryItemType.flowStartSysUpTime,
                FlowEntryItemType.flowEndSysUpTime
            });
        }

        public AggregationSchemeType SchemeType
        {
            get { return AggregationSchemeType.ProtocolPortToS; }
        }

        public V9Template FlowSetTemplate
        {
            get { return schemeTemplate; }
        }

        public void AddFlowCacheEntry(FlowCacheEntry entry)
        {
            string schemeKey = GetSchemeKey(entry);
            // A new key keeps the whole incoming entry, including fields outside the key such as
            // addresses. Later matches only update its end time and counters.
            if (!cache.ContainsKey(schemeKey))
            {
                //add new entry to scheme cache
                cache.Add(schemeKey, entry);
            }
            else
            {
                //add to present sceme entry
                cache[schemeKey].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Counters are added while the start time stays from the first entry. For example,
                // packet counts of 10 and then 5 leave 15.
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
            // For example, protocol 6, ports 443 and 51000 and ToS 0 give "6|443|51000|0". The
            // separators keep 1|23 distinct from 12|3.
            return string.Format("{0}|{1}|{2}|{3}", entry.flowEntry.protocolIdentifier, entry.flowEntry.sourceTransportPort, entry.flowEntry.destinationTransportPort, entry.flowEntry.ipClassOfService);
        }
    }
}
