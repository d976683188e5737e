/*
 * Holds one counter's fermenter assignment, two color strings and three polynomial coefficients as
 * plain properties for storage. It is built either empty, for deserialization, or from a live
 * Counter.
 */
namespace VeldaDor
{
    public class CounterConfig : SerializedConfig
    {
        public string Fermenter { get; set; } = string.Empty;

        public string ColorRawValue { get; set; } = string.Empty;

        public string ColorValue { get; set; } = string.Empty;

        public float PolynomParameterA0 { get; set; }

        public float PolynomParameterA1 { get; set; }

        public float PolynomParameterA2 { get; set; }

        public CounterConfig()
        {
        }

        public CounterConfig(Counter counter)
        {
            this.Fermenter = counter.stFermenter;
            // ColorRawValue is taken from stColCounter and ColorValue from stColValue. Counter's
            // config constructor reads them back the same way round.
            this.ColorRawValue = counter.stColCounter;
            this.ColorValue = counter.stColValue;
            this.PolynomParameterA0 = counter.dfPolyA;
            this.PolynomParameterA1 = counter.dfPolyB;
            this.PolynomParameterA2 = counter.dfPolyC;
        }
    }
}
