/*
 * Implements the aggregation interface as a no-op: added entries are discarded, no template is
 * offered, and each export request yields a new empty list.
 */
using System.Collections.Generic;
using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation.Schemes
{
    /// <summary>
    /// None Aggregation Scheme.
    /// </summary>
    public class NoneAggregationScheme : IFlowAggregationScheme
    {
        public AggregationSchemeType SchemeType { get { return AggregationSchemeType.Default; } }

        public V9Template FlowSetTemplate
        {
            get
            {
                // Null rather than a template, since this scheme defines no fields.
                return null;
            }
        }


        public void AddFlowCacheEntry(FlowCacheEntry entry)
        {
            return;
        }


        public List<FlowCacheEntry> GetEntriesToExport()
        {
            return new List<FlowCacheEntry>();
        }

    }
}
