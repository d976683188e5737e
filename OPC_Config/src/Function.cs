/*
 * Lists sensor and actuator roles, from gas and flow readings to pump, stirrer and thermostat,
 * with none as the default value zero.
 */
namespace OPC_Config
{
    public enum Function
    {
        none,
        Additional,
        CH4,
        CO,
        Counter,
        Ethanol,
        Glucose,
        H2,
        Humidity,
        Ingas,
        Lactate,
        Massflow_in,
        Massflow_out,
        Outgas,
        pCO2,
        pH,
        pO2,
        Pressure,
        Pump,
        Softsensor,
        Stirrer,
        Temperature,
        Thermostat,
    }
}
