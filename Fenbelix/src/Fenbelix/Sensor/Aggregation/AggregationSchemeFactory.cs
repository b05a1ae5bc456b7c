/*
 * Turns the scheme type chosen in the settings into a scheme object that the sensor can call
 * through IFlowAggregationScheme. Each call builds a new instance, and every scheme with its own
 * class receives the same options object. A type the switch does not match never fails and falls
 * back to the scheme that does not aggregate.
 */
using Fenbelix.Sensor.Aggregation.Schemes;

namespace Fenbelix.Sensor.Aggregation
{
    /// <summary>
    /// Builds the scheme class of each scheme type; a type with no class of its own (Default, AS,
    /// Custom) gets the scheme that does not aggregate.
    /// </summary>
    public static class AggregationSchemeFactory
    {
        public static IFlowAggregationScheme GetAggregationScheme(AggregationSchemeType type, AggregationSchemeOptions schemeOptions)
        {
            switch (type)
            {
                case AggregationSchemeType.DestinationPrefix:       return new DestinationPrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.Prefix:                  return new PrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.ProtocolPort:            return new ProtocolPortAggregationScheme(schemeOptions);
                case AggregationSchemeType.SourcePrefix:            return new SourcePrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.ASToS:                   return new ToSAsAggregationScheme(schemeOptions);
                case AggregationSchemeType.DestinationPrefixToS:    return new ToSDestinationPrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.PrefixToS:               return new ToSPrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.ProtocolPortToS:         return new ToSProtocolPortAggregationScheme(schemeOptions);
                case AggregationSchemeType.SourcePrefixToS:         return new ToSSourcePrefixAggregationScheme(schemeOptions);
                case AggregationSchemeType.PrefixPort:              return new ToSPrefixPortAggregationScheme(schemeOptions);
                // Any type not matched above lands here, and this is the only branch that builds
                // its scheme without the options.
                default:                                            return new NoneAggregationScheme();
            }
        }
    }
}
