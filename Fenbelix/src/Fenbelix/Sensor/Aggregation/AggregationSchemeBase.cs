using System.Collections.Generic;

using Fenbelix.Sensor.Common;
using Fenbelix.Sensor.Export;

namespace Fenbelix.Sensor.Aggregation
{
    /// <summary>
    /// Shared state of the schemes: the template a scheme fills with its record layout, and the
    /// cache of merged entries under the scheme's key.
    /// </summary>
    public abstract class AggregationSchemeBase
    {
        protected AggregationSchemeOptions schemeOptions;
        protected V9Template schemeTemplate = new V9Template();
        protected Dictionary<string, FlowCacheEntry> cache = new Dictionary<string, FlowCacheEntry>();

        protected AggregationSchemeBase(AggregationSchemeOptions schemeOptions)
        {
            this.schemeOptions = schemeOptions;
        }

        /// <summary>
        /// Hands out every merged entry and empties the cache.
        /// </summary>
        protected List<FlowCacheEntry> GetExportEntries()
        {
            List<FlowCacheEntry> entries = new List<FlowCacheEntry>(cache.Values);
            cache.Clear();
            return entries;
        }
    }
}
