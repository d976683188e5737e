/*
 * Saved form of one SoftsensorParameter, holding just its value, source sensor and type.
 */
namespace VeldaDor
{
    public class SoftsensorParameterConfig : SerializedConfig
    {
        public float Parameter { get; set; }
        public string Sensor { get; set; } = string.Empty;
        /// <summary>
        /// A config that never set a type stays undefined, which FillSensorvalues treats like
        /// Variable by looking up Sensor.
        /// </summary>
        public Parametertype Parametertype { get; set; } = Parametertype.undefined;

        public SoftsensorParameterConfig()
        {

        }

        public SoftsensorParameterConfig(SoftsensorParameter softsensorParameter)
        {
            Parameter = softsensorParameter.dfParameter;
            Sensor = softsensorParameter.stSensor;
            Parametertype = softsensorParameter.Type;
        }
    }
}
