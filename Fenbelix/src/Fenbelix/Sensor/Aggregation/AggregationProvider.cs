/*
 * Defines the kinds of aggregation scheme and the contract each scheme meets. Flow cache entries
 * are fed in one at a time, then collected for export along with the template that describes their
 * fields.
 */
using System.Collections.Generic;

using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation
{
    public enum AggregationSchemeType
    {
        Default,
        AS,
        DestinationPrefix,
        Prefix,
        ProtocolPort,
        SourcePrefix,
        ASToS,
        DestinationPrefixToS,
        PrefixToS,
        ProtocolPortToS,
        SourcePrefixToS,
        PrefixPort,
        Custom
    }

    public interface IFlowAggregationScheme
    {
        AggregationSchemeType SchemeType { get; }
        Fenbelix.Sensor.Common.V9Template FlowSetTemplate { get; }

        void AddFlowCacheEntry(FlowCacheEntry entry);

        List<FlowCacheEntry> GetEntriesToExport();
    }   
}
