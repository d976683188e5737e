/*
 * Turns a BlueVary sensor state bit field into readable text, one tab-indented line per flag.
 */
using VeldaDor.Enumerations;

namespace ServiceTool
{
    static class Helper
    {
        /// <summary>
        /// Tests the bits 1 through 128 one at a time in ascending order, masking each out of the
        /// value and matching the result against the enum members. Each hit appends CRLF, a tab and
        /// its text, so a non-empty result starts with a line break, and bits above 128 are never
        /// checked. For states 5 the masks give 1, 0, 4, 0, 0, 0, 0, 0, so only members equal to
        /// those values can add text.
        /// </summary>
        public static string ConvertSensorStatesToString(int states)
        {
            BlueVarySensorStates state = (BlueVarySensorStates) states;
            string str = "";

            for (int i = 1; i < 129; i *= 2)
            {
                switch (state & (BlueVarySensorStates)i)
                {
                    case BlueVarySensorStates.Working:
                        str += "\r\n\tWorking";
                        break;
                    case BlueVarySensorStates.CartridgeOneMonthLifetime:
                        str += "\r\n\tCartridge with less than 1 month Lifetime";
                        break;
                    case BlueVarySensorStates.OnePointCalibrationInProcess:
                        str += "\r\n\t1-point calibration in process";
                        break;
                    case BlueVarySensorStates.OnePointCalibrationRequested:
                        str += "\r\n\t1-point calibration requested";
                        break;
                    case BlueVarySensorStates.OnePointCalibrationError:
                        str += "\r\n\tError during 1-point calibration";
                        break;
                    case BlueVarySensorStates.HeatingUp:
                        str += "\r\n\tHeating up";
                        break;
                    case BlueVarySensorStates.SystemError:
                        str += "\r\n\tSystem error";
                        break;
                    case BlueVarySensorStates.OneIncompatibleCartrideInUse:
                        str += "\r\n\tAt least 1 incompatible cartridge in use";
                        break;
                }
            }
            return str;
        }
    }
}
