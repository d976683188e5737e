/*
 * Converts raw sensor status into readable forms: a bit-flag integer becomes one status message,
 * and a Modbus status string becomes a BlueInOneModbusStates value. The two static methods are
 * independent and share no state, so they can be called in any order.
 */
using System.Linq;
using System.Security.Cryptography;

namespace VeldaDor
{ 
    /// <summary>
    /// Helper-Class for Blue-Series-Classes
    /// </summary>
    public static class BlueHelper
    {
        /// <summary>
        /// Interpretes an integer into state of Blue-Sensor
        /// </summary>
        /// <param name="iState">Returned integer state of Blue-Sensor</param>
        /// <returns>Returns state as string</returns>
        public static string StateInterpreter(int iState)
        {
            string retstate;

            // Bits are tested in a fixed priority (64, 2, 4, 16, 8, 32), and only the first set
            // bit is reported. Example: iState 36 (32 + 4) yields "1-point calibration in
            // progress", not "Heating up". Bit 16 is checked before bit 8, so 24 (16 + 8) reports
            // the calibration error.
            if ((iState & 64) != 0)
            {
                retstate = "SYSTEM ERROR";
            }
            else
            {
                if ((iState & 2) != 0)
                {
                    retstate = "factory calibration requested";
                }
                else
                {
                    if ((iState & 4) != 0)
                    {
                        retstate = "1-point calibration in progress";
                    }
                    else
                    {
                        if ((iState & 16) != 0)
                        {
                            retstate = "Error in 1-Point Calibration";
                        }
                        else
                        {
                            if ((iState & 8) != 0)
                            {
                                retstate = "1-point calibration requested";
                            }
                            else
                            {
                                if ((iState & 32) != 0)
                                {
                                    retstate = "Heating up";
                                }
                                else
                                {
                                    // Reached only when none of bits 2, 4, 8, 16, 32 or 64 are
                                    // set; other bits are ignored. For example, 0, 1 and 128 all
                                    // give "OK".
                                    retstate = "OK";
                                }
                            }
                        }
                    }
                }
            }

            return retstate;
        }

        /// <summary>
        /// Interpretes Modbus-State from string for BlueInOne-Sensors
        /// </summary>
        /// <param name="stState">Modbus-state as string</param>
        /// <returns>Returns state as enum</returns>
        /// <remarks>
        /// Available states are:<br/>
        /// Ok,<br/>
        /// Busy,<br/>
        /// Timeout,<br/>
        /// Wait,<br/>
        /// LicenseError,<br/>
        /// Error
        /// </remarks>
        public static BlueInOneModbusStates ModbusStateInterpreter(string stState)
        {
            BlueInOneModbusStates iModState;

            // Matching is exact and case-sensitive, so "ok" does not match "OK". A null string
            // does not throw here; it falls through to the default branch.
            switch (stState)
            {
                case "OK":
                    iModState = BlueInOneModbusStates.OK;
                    break;
                case "Busy":
                    iModState = BlueInOneModbusStates.Busy;
                    break;
                case "Timeout":
                    iModState = BlueInOneModbusStates.Timeout;
                    break;
                case "Wait":
                    iModState = BlueInOneModbusStates.Wait;
                    break;
                case "LicenseError":
                    iModState = BlueInOneModbusStates.LicenseError;
                    break;
                // Any text not listed above maps to Error. Error is also the value
                // BlueInOnePreferences starts with.
                default:
                    iModState = BlueInOneModbusStates.Error;
                    break;
            }

            return iModState;
        }


    }


}
