/*
 * Maps each aggregation scheme type to a localized description text read from the project's string
 * resources. The table is filled once, when the class is first used, and GetSchemeDescription only
 * reads from it.
 */
using Fenbelix.Sensor.Aggregation;
using fSonarConfig.Properties;
using System.Collections.Generic;

namespace fSonarConfig
{
    class SchemeDescriptions
    {
        /// <summary>
        /// Strings are fetched once, at type initialization, so they keep the UI culture in effect
        /// at that moment and later culture changes do not refresh them. Custom and Default share
        /// one text.
        /// </summary>
        private static Dictionary<AggregationSchemeType, string> descriptions = new Dictionary<AggregationSchemeType, string>()
        {
            { AggregationSchemeType.AS, Resources.AggregationSchemeASDescription },
            { AggregationSchemeType.ASToS, Resources.AggregationSchemeASToSDescription },
            { AggregationSchemeType.DestinationPrefix, Resources.AggregationSchemeDestinationPrefixDescription },
            { AggregationSchemeType.DestinationPrefixToS, Resources.AggregationSchemeDestinationPrefixToSDescription },
            { AggregationSchemeType.Custom, Resources.AggregationSchemeCustomDescription },
            { AggregationSchemeType.Default, Resources.AggregationSchemeCustomDescription },
            { AggregationSchemeType.Prefix, Resources.AggregationSchemePrefixDescription },
            { AggregationSchemeType.PrefixPort, Resources.AggregationSchemePrefixPortDescription },
            { AggregationSchemeType.PrefixToS, Resources.AggregationSchemePrefixToSDescription },
            { AggregationSchemeType.ProtocolPort, Resources.AggregationSchemeProtocolPortDescription },
            { AggregationSchemeType.ProtocolPortToS, Resources.AggregationSchemeProtocolPortToSDescription },
            { AggregationSchemeType.SourcePrefix, Resources.AggregationSchemeSourcePrefixDescription },
            { AggregationSchemeType.SourcePrefixToS, Resources.AggregationSchemeSourcePrefixToSDescription },
        };

        public static string GetSchemeDescription(AggregationSchemeType type)
        {
            // A scheme type with no entry here throws KeyNotFoundException instead of returning
            // null.
            return descriptions[type];
        }
    }
}
