using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;
using System.Collections.Generic;
using System.Linq;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// Protocol Port Aggregation Scheme.
    /// Mirroring what routers have in their native aggregation schemes implementations.
    /// Protocol Port Aggregation Scheme groups Flow Records by source port, destination port and protocol, refreshes flow timings.
    /// </summary>
    public class ProtocolPortAggregationScheme : AggregationSchemeBase, IFlowAggregationScheme
    {
        public ProtocolPortAggregationScheme(AggregationSchemeOptions schemeOptions)
            : base(schemeOptions) { InitDefaultTemplate(); }

        /// <summary>
        /// The protocol comes first in both the template and the key. Counters and timings follow.
        /// </summary>
        private void InitDefaultTemplate()
        {
            schemeTemplate.AddField(FlowEntryItemType.protocolIdentifier);
            schemeTemplate.AddField(FlowEntryItemType.sourceTransportPort);
            schemeTemplate.AddField(FlowEntryItemType.destinationTransportPort);
            schemeTemplate.AddField(FlowEntryItemType.v9Flows);
            schemeTemplate.AddField(FlowEntryItemType.packetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.octetDeltaCount);
            schemeTemplate.AddField(FlowEntryItemType.flowStartSysUpTime);
            schemeTemplate.AddField(FlowEntryItemType.flowEndSysUpTime);
        }


        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.ProtocolPort; } }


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
            // Only protocol and the two ports make up the key. Flows between any hosts on the same
            // ports merge, for example all TCP traffic to port 443 from one source port.
            var hashString = GetSchemeKey(entry);

            // The first entry for a key is kept as given, and later merges change that object. Its
            // start time stays.
            if (!cache.ContainsKey(hashString))
                cache.Add(hashString, entry);
            else
            {
                // The end time comes from the most recently added entry, so the order of adding
                // matters.
                cache[hashString].flowEntry.flowEndSysUpTime = entry.flowEntry.flowEndSysUpTime;
                // Counts are summed. With 100 and 40 bytes the record holds 140.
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
            // Three fields are joined with '|', for example "6|51000|443".
            return string.Format(
                "{0}|{1}|{2}",
                entry.flowEntry.protocolIdentifier,
                entry.flowEntry.sourceTransportPort,
                entry.flowEntry.destinationTransportPort
                );
        }
    }
}
