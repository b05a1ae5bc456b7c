using System;

namespace Fenbelix.Sensor.Aggregation
{
    /// <summary>
    /// The aggregation scheme chosen in the settings.
    /// </summary>
    [Serializable]
    public class AggregationSchemeOptions
    {
        public AggregationSchemeType SchemeType { get; set; }

        public AggregationSchemeOptions()
        {
            SchemeType = AggregationSchemeType.Default;
        }
    }
}
