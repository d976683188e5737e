using System;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Reflection;
using System.IO.Pipes;
using Timer = System.Timers.Timer;
using System.Timers;

namespace VeldaDor
{
    public partial class NewPipe : IDisposable
    {

        /// <summary> transfer the configuration of the VCount sensor to the current 
        /// fermenter of the BlueVisControl
        /// </summary>
        /// <param name="iSensor"> serial number of the current fermenter
        /// in the VCount list
        /// </param>
        /// <param name="gv"> all EvteRex configuration variables
        /// </param>
        /// <returns> true for no problems at all
        /// </returns>
        public bool WriteVCount(int iSensor, ref Globalvars gv)
        {

            // Initialisation
            string strVCsensmd = null;

            // Reparate string for sensor Configuration
            string strHeader = string.Format("{0}{1}{2}{3}", "VCOUNTCONFIG", ' ', iSensor, ' ');

            // Sensor Name
            strVCsensmd = string.Format("{0}NAME{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stName);
            // Fields are sent one per message and the method stops at the first reply that is not
            // OK. A failure in the middle leaves the earlier fields already sent.
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Com Port
            strVCsensmd = string.Format("{0}INTERFACE{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stComPort);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor COM line number
            strVCsensmd = "" + strHeader + "COMLINENUMBER" + ' ' + gv.gVCount[iSensor].ComLineNumber;
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor ModBus Address
            strVCsensmd = "" + strHeader + "ID" + ' ' + gv.gVCount[iSensor].iModbusAddress;
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Fermenter
            strVCsensmd = string.Format("{0}FERMENTER{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stFermenter);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Type
            strVCsensmd = "" + strHeader + "SENSORTYPE" + ' ' + (int)gv.gVCount[iSensor].Sensortype;
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Color Volume
            strVCsensmd = string.Format("{0}COLOR_VOLUME{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stColVolume);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Color Pressure
            strVCsensmd = string.Format("{0}COLOR_PRESSURE{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stColPressure);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Color Temperatur
            strVCsensmd = string.Format("{0}COLOR_TEMPERATURE{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stColTemperature);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Unit
            strVCsensmd = string.Format("{0}UNIT{1}{2}", strHeader, ' ', gv.gVCount[iSensor].stUnit);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Min
            strVCsensmd = string.Format(invariantCulture, "{0}MIN{1}{2}", strHeader, ' ', gv.gVCount[iSensor].dfmin);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // Sensor Max
            strVCsensmd = string.Format(invariantCulture, "{0}MAX{1}{2}", strHeader, ' ', gv.gVCount[iSensor].dfmax);
            strVCsensmd = ComPipe(strVCsensmd);

            // is the pipe still working?
            if (strVCsensmd != OK)
            {
                return false;
            }

            // end of configuration transfer
            return true;
        }

        /// <summary>
        /// Sends the soft sensor with the given index field by field, then the per-parameter
        /// fields, then the colours of its values. The loops run iParameter and iValues times, so
        /// Parameter and Values must hold at least that many entries or indexing them throws. Every
        /// field message begins with the header "SOFTSENSORCONFIG &lt;index&gt; ".
        /// </summary>
        public bool WriteSoftsensor(int iSensor, ref Globalvars gv)
        {

            // Initialisation
            string strSipsmd = null;

            // Reparate string for sensor Configuration
            string strHeader = string.Format("{0}{1}{2}{3}", "SOFTSENSORCONFIG", ' ', iSensor, ' ');

            // Sensor Name
            strSipsmd = string.Format("{0}NAME{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].stName);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Sensor Equation
            strSipsmd = string.Format("{0}FORMULA{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].stFormula);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // number of parameters
            strSipsmd = string.Format("{0}PARAMETER_NO{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].iParameter);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // number of values
            strSipsmd = string.Format("{0}VALUE_NO{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].iValues);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // plugin
            strSipsmd = string.Format("{0}PLUGIN{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].stPlugin);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // fermenter
            strSipsmd = string.Format("{0}FERMENTER{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].stFermenter);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Sensor Min
            strSipsmd = string.Format(invariantCulture, "{0}MIN{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].flMinimum);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Sensor Max
            strSipsmd = string.Format(invariantCulture, "{0}MAX{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].flMaximum);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Sensor Unit
            strSipsmd = string.Format("{0}UNIT{1}{2}", strHeader, ' ', gv.gSoftsensor[iSensor].stUnit);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Sensor Type
            strSipsmd = string.Format("{0}SENSORTYPE{1}{2}", strHeader, ' ', (int)gv.gSoftsensor[iSensor].Sensortype);
            strSipsmd = ComPipe(strSipsmd);

            // is the pipe still working?
            if (strSipsmd != OK)
            {
                return false;
            }

            // Parameter
            for (int iPara = 0; iPara < gv.gSoftsensor[iSensor].iParameter; iPara++)
            {

                // Parameter value
                if (strSipsmd == OK)
                {
                    // FormattableString.Invariant formats the doubles with the invariant culture,
                    // so the decimal separator is a point whatever the machine locale is.
                    strSipsmd = FormattableString.Invariant($"{strHeader}PARAMETER {iPara} VALUE {gv.gSoftsensor[iSensor].Parameter[iPara].dfParameter}");

                    strSipsmd = ComPipe(strSipsmd);

                    // is the pipe still working?
                    if (strSipsmd != OK)
                    {
                        return false;
                    }
                }

                // Paramater default value
                if (strSipsmd == OK)
                {
                    strSipsmd = FormattableString.Invariant($"{strHeader}PARAMETER {iPara} DEFAULT {gv.gSoftsensor[iSensor].Parameter[iPara].dfDefault}");

                    strSipsmd = ComPipe(strSipsmd);

                    // is the pipe still working?
                    if (strSipsmd != OK)
                    {
                        return false;
                    }
                }

                // Paramater name
                if (strSipsmd == OK)
                {
                    // The format string adds an extra space before the value. With index 2 and
                    // parameter 0 named p the message is "SOFTSENSORCONFIG 2 PARAMETER 0 NAME  p",
                    // with two spaces before the name.
                    strSipsmd = string.Format("{0}PARAMETER{1}{2}{3}NAME{4}{5}", strHeader, ' ', iPara, ' ',
                        ' ', gv.gSoftsensor[iSensor].Parameter[iPara].stName);

                    strSipsmd = ComPipe(strSipsmd);

                    // is the pipe still working?
                    if (strSipsmd != OK)
                    {
                        return false;
                    }
                }

                // Parameter source
                if (strSipsmd == OK)
                {
                    strSipsmd = string.Format("{0}PARAMETER{1}{2}{3}SENSOR{4}{5}", strHeader, ' ', iPara, ' ',
                        ' ', gv.gSoftsensor[iSensor].Parameter[iPara].stSensor);

                    strSipsmd = ComPipe(strSipsmd);

                    // is the pipe still working?
                    if (strSipsmd != OK)
                    {
                        return false;
                    }
                }

                // Pafameter type
                if (strSipsmd == OK)
                {
                    // The parameter type is sent as the enum name in upper case, not as its
                    // number. This differs from SENSORTYPE, which is sent as an int.
                    strSipsmd = string.Format("{0}PARAMETER{1}{2}{3}TYPE{4}{5}", strHeader, ' ', iPara, ' ',
                        ' ', gv.gSoftsensor[iSensor].Parameter[iPara].Type.ToString().ToUpper());

                    strSipsmd = ComPipe(strSipsmd);

                    // is the pipe still working?
                    if (strSipsmd != OK)
                    {
                        return false;
                    }
                }

            }

            // Values
            for (int iValue = 0; iValue < gv.gSoftsensor[iSensor].iValues; iValue++)
            {

                // Value color
                strSipsmd = string.Format("{0}VALUE{1}{2}{3}COLOR{4}{5}", strHeader, ' ', iValue, ' ',
                    ' ', gv.gSoftsensor[iSensor].Values[iValue].stColValue);

                strSipsmd = ComPipe(strSipsmd);

            }

            // end of configuration transfer
            return strSipsmd == OK;
        }

        public bool WriteSingle(int iSensor, ref Globalvars gv)
        {

            // Initialisation
            string strSinsmd = null;

            // Reparate string for sensor Configuration
            string strHeader = string.Format("{0}{1}{2}{3}", "SINGLECONFIG", ' ', iSensor, ' ');

            // SingleSensor is read once into a local here; every later field comes from it and not
            // from gv.
            SingleSensor sing = gv.gSinglesensor[iSensor];

            // Sensor Name
            strSinsmd = string.Format("{0}NAME{1}{2}", strHeader, ' ', sing.stName);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Com Port
            strSinsmd = string.Format("{0}INTERFACE{1}{2}", strHeader, ' ', sing.stPort);

            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor COM line number
            strSinsmd = "" + strHeader + "COMLINENUMBER" + ' ' + sing.ComLineNumber;
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor ID
            strSinsmd = "" + strHeader + "PREFID" + ' ' + sing.iPrefSensorID;
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Fermenter
            strSinsmd = string.Format("{0}FERMENTER{1}{2}", strHeader, ' ', sing.stFermenter);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Min
            strSinsmd = string.Format(invariantCulture, "{0}MIN{1}{2}", strHeader, ' ', sing.flMinimum);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Max
            strSinsmd = string.Format(invariantCulture, "{0}MAX{1}{2}", strHeader, ' ', sing.flMaximum);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Unit
            strSinsmd = string.Format("{0}UNIT{1}{2}", strHeader, ' ', sing.stUnit);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Type
            strSinsmd = string.Format("{0}SENSORTYPE{1}{2}", strHeader, ' ', (int)sing.Sensortype);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Color Value
            strSinsmd = string.Format("{0}COLORVALUE{1}{2}", strHeader, ' ', sing.stColValue);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // Sensor Color Pressure
            strSinsmd = string.Format("{0}COLORPRESSURE{1}{2}", strHeader, ' ', sing.stColPressure);
            strSinsmd = ComPipe(strSinsmd);

            // is the pipe still working?
            if (strSinsmd != OK)
            {
                return false;
            }

            // end of configuration transfer
            return true;
        }

        /// <summary>
        /// Sends each scale field. Like the other field-wise writers, it stops at the first reply
        /// that is not OK, which can leave the receiver with only part of the configuration.
        /// </summary>
        public bool WriteScale(int iSensor, ref Globalvars gv)
        {

            // Initialisation
            string strWamsmd = null;

            // Reparate string for sensor Configuration
            string strHeader = string.Format("{0}{1}{2}{3}", "SCALECONFIG", ' ', iSensor, ' ');

            // Sensor Name
            strWamsmd = string.Format("{0}NAME{1}{2}", strHeader, ' ', gv.gScale[iSensor].stName);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Com Port
            strWamsmd = string.Format("{0}INTERFACE{1}{2}", strHeader, ' ', gv.gScale[iSensor].stComport);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor COM line number
            strWamsmd = "" + strHeader + "COMLINENUMBER" + ' ' + gv.gScale[iSensor].ComLineNumber;
            strWamsmd = ComPipe(strWamsmd);
            
            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Fermenter
            strWamsmd = string.Format("{0}FERMENTER{1}{2}", strHeader, ' ', gv.gScale[iSensor].stFermenter);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Min
            strWamsmd = string.Format(invariantCulture, "{0}MIN{1}{2}", strHeader, ' ', gv.gScale[iSensor].flMinimum);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Max
            strWamsmd = string.Format(invariantCulture, "{0}MAX{1}{2}", strHeader, ' ', gv.gScale[iSensor].flMaximum);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Unit
            strWamsmd = string.Format("{0}UNIT{1}{2}", strHeader, ' ', gv.gScale[iSensor].stUnit);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Type
            strWamsmd = string.Format("{0}SENSORTYPE{1}{2}", strHeader, ' ', (int)gv.gScale[iSensor].Sensortype);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Sensor Color Value
            strWamsmd = string.Format("{0}COLORVALUE{1}{2}", strHeader, ' ', gv.gScale[iSensor].stColValue);
            strWamsmd = ComPipe(strWamsmd);

            // is the pipe still working?
            if (strWamsmd != OK)
            {
                return false;
            }

            // Scale Type
            strWamsmd = string.Format("{0}SCALETYPE{1}{2}", strHeader, ' ', gv.gScale[iSensor].ScaleType);
            strWamsmd = ComPipe(strWamsmd);

            // The last step returns its reply straight instead of using the early-return pattern.
            // The result is the same.
            return strWamsmd == OK;
        }

        /// <summary>
        /// Sends the whole configuration as one JSON message, not field by field. The header
        /// carries the fixed text "Serialized Config" and then two spaces before the JSON.
        /// </summary>
        public bool WriteSierra(int iSensor, ref Globalvars gv)
        {
            // Initialisation

            string strHeader = string.Format("{0}{1}{2}{3}Serialized Config{4}",
                                              "SIERRACONFIG",
                                              ' ',
                                              iSensor,
                                              ' ',
                                              ' ');



            Sierra tmp = gv.gSierra[iSensor];
            string msg = strHeader + tmp.SerializeToJson();

            if (SendMessage(msg) != PipeAgreement.NamedPipeStreamResult.OK)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Does not use the pipe. It resets the fill variables and returns false only when that
        /// reset throws, in which case the exception is logged.
        /// </summary>
        public static bool WriteUpdate()
        {

            // Initialisation

            try
            {
                // Call funtion in FillVars.cls
                FillVars.Reset();
            }
            catch (Exception e)
            {
                Log.Information("Unexpected Exception", e);
                return false;
            }

            return true;
        }

        public bool WriteX86Path()
        {

            // Sends the folder of the entry assembly so the other side knows where this program is
            // installed. GetEntryAssembly returns null when no managed entry assembly exists, and
            // in that case this line throws.
            string strPath = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            string strCurrMd = string.Format("{0}{1}{2}", "X86PATH", ' ', strPath);
            if (ComPipe(strCurrMd) == OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Message layout is "WRITESINGLEVAL &lt;name&gt; &lt;value&gt;". A space inside name or
        /// outValue is not escaped, so the receiver cannot tell it apart from the field separators.
        /// </summary>
        public bool WriteSingleValue(string name, string outValue)
        {

            // Initialisation
            string currMd = string.Format("{0}{1}{2}{3}{4}", "WRITESINGLEVAL", ' ', name, ' ', outValue);

            return ComPipe(currMd) == OK;
        }

        /// <summary>
        /// Message layout is "WRITESINGLECUSTOM &lt;name&gt; &lt;channel&gt; &lt;value&gt;", and
        /// the same rule about spaces applies.
        /// </summary>
        public bool WriteSingleCustom(string name, string channelName, string outValue)
        {

            // Initialisation
            string currMd = string.Format("{0}{1}{2}{3}{4}{5}{6}", "WRITESINGLECUSTOM", ' ', name,
                ' ', channelName, ' ', outValue);

            return ComPipe(currMd) == OK;
        }

        /// <summary>
        /// Each KRYOCONFIG field message has two spaces between the field name and its value. Which
        /// port fields are sent depends on Porttype: a COM port sends PORT and COMLINENUMBER,
        /// TCP/IP sends IP, and both draw their value from stPort. PORTTYPE is always sent after
        /// them.
        /// </summary>
        public bool WriteKryo(int iSensor, ref Globalvars gv)
        {

            // Initialisation
            string KryoMd = null;

            // Sensor Name
            KryoMd = string.Format("{0}{1}{2}{3}NAME{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].stName);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Type
            KryoMd = string.Format("{0}{1}{2}{3}TYPE{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', gv.gKryo[iSensor].Protocol);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Mesh
            KryoMd = string.Format("{0}{1}{2}{3}FERMENTER{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].stFermenter);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Com Port
            if (gv.gKryo[iSensor].Porttype == Kryostat.Porttype_t.UART)
            {
                KryoMd = string.Format("{0}{1}{2}{3}PORT{4}{5}", "KRYOCONFIG", ' ', iSensor,
                    ' ', ' ', gv.gKryo[iSensor].stPort);
                KryoMd = ComPipe(KryoMd);

                // is the pipe still working?
                if (KryoMd != OK)
                {
                    return false;
                }
            }

            // Kryostat COM line number
            if (gv.gKryo[iSensor].Porttype == Kryostat.Porttype_t.UART)
            {
                KryoMd = string.Format("{0}{1}{2}{3}COMLINENUMBER{4}{5}", "KRYOCONFIG", ' ', iSensor,
                    ' ', ' ', gv.gKryo[iSensor].ComLineNumber);

                KryoMd = ComPipe(KryoMd);

                // is the pipe still working?
                if (KryoMd != OK)
                {
                    return false;
                }
            }

            // Kryostat IP
            if (gv.gKryo[iSensor].Porttype == Kryostat.Porttype_t.TCP_IP)
            {
                KryoMd = string.Format("{0}{1}{2}{3}IP{4}{5}", "KRYOCONFIG", ' ', iSensor,
                    ' ', ' ', gv.gKryo[iSensor].stPort);
                KryoMd = ComPipe(KryoMd);

                // is the pipe still working?
                if (KryoMd != OK)
                {
                    return false;
                }
            }

            // Kryostat Porttype
            KryoMd = string.Format("{0}{1}{2}{3}PORTTYPE{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].Porttype);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Set point
            KryoMd = string.Format("{0}{1}{2}{3}SETPOINT{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].dfSetpointNew);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Writeable
            KryoMd = string.Format("{0}{1}{2}{3}WRITEABLE{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', gv.gKryo[iSensor].bWriteable);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Outtype
            KryoMd = string.Format("{0}{1}{2}{3}OUTTYPE{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', gv.gKryo[iSensor].OutputType);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Outsource
            KryoMd = string.Format("{0}{1}{2}{3}OUTSOURCE{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', gv.gKryo[iSensor].stSource);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Outvalue
            KryoMd = string.Format("{0}{1}{2}{3}OUTVALUE{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].dfOutValue);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Minimum
            KryoMd = string.Format(invariantCulture, "{0}{1}{2}{3}MIN{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].flMinimum);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Maximum
            KryoMd = string.Format(invariantCulture, "{0}{1}{2}{3}MAX{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].flMaximum);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Unit
            KryoMd = string.Format("{0}{1}{2}{3}UNIT{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].stUnit);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Sensortype
            KryoMd = string.Format("{0}{1}{2}{3}SENSORTYPE{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', (int)gv.gKryo[iSensor].Sensortype);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Color Setpoint
            KryoMd = string.Format("{0}{1}{2}{3}COLOR_SETPOINT{4}{5}", "KRYOCONFIG", ' ',
                iSensor, ' ', ' ', gv.gKryo[iSensor].stColSetpoint);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            if (KryoMd != OK)
            {
                return false;
            }

            // Kryostat Color Value
            KryoMd = string.Format("{0}{1}{2}{3}COLOR_VALUE{4}{5}", "KRYOCONFIG", ' ', iSensor,
                ' ', ' ', gv.gKryo[iSensor].stColValue);
            KryoMd = ComPipe(KryoMd);

            // is the pipe still working?
            return KryoMd != OK ? false : true;
        }

        /// <summary>
        /// Returns true only if the receiver replies OK to "DELSENSOR &lt;name&gt;".
        /// </summary>
        public bool DeleteSensor(string stSensor)
        {
            string strResult = string.Format("{0}{1}{2}", "DELSENSOR", ' ', stSensor);
            strResult = ComPipe(strResult);
            return strResult == OK ? true : false;
        }

        public bool DeleteFermenter(string stFermenter)
        {
            string strResult = string.Format("{0}{1}{2}", "DELFERMENTER", ' ', stFermenter);
            strResult = ComPipe(strResult);
            return strResult == OK ? true : false;
        }

        /// <summary>
        /// The pipe stream is closed only after the receiver acknowledges CLOSE. On failure it
        /// stays open. iTimeout is not used. The message is "CLOSE" followed by one space.
        /// </summary>
        public bool ClosePipe(int iTimeout)
        {
            string sMessage = string.Format("{0}{1}",
                                            "CLOSE",
                                            ' ');

            if (ComPipe(sMessage) == OK)
            {
                currentNamedPipeClientStream.Close();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Sends one message and reads one reply, trying up to three times. Only a reply equal to
        /// the Error name counts as a failure and leads to another try; any other reply, including
        /// an unexpected text, ends the loop and is returned to the caller. When the pipe is null
        /// or not connected, nothing is sent, the result stays the Error name, and all three tries
        /// are used with no pause between them. Callers compare the result with OK, so a non-OK
        /// reply other than Error is still a failure to them but gets no retry.
        /// </summary>
        private string ComPipe(string message)
        {
            int counter = 0;
            string sResult = PipeAgreement.NamedPipeStreamResult.Error.ToString();

            do
            {
                if (currentNamedPipeClientStream == null || !currentNamedPipeClientStream.IsConnected)
                {
                    Log.Debug("NamedPipe is closed");
                }
                else
                {
                    // A new string client wraps the shared pipe stream on each try and is disposed
                    // at the end of the using block. The same stream is used again on the next
                    // call, so this code depends on disposing the wrapper leaving that stream
                    // open.
                    using (var streamStringClient = new StreamStringClient(currentNamedPipeClientStream))
                    {
                        Log.Verbose("Write to pipe:  " + message);
                        streamStringClient.WriteString(message);
                        // The read waits for the reply to the message just written. Request and
                        // reply are paired one to one, so every caller must take its reply before
                        // the next message is sent.
                        sResult = streamStringClient.ReadString();
                        Log.Verbose("Read from pipe: " + sResult);
                    }
                }

                if (sResult != PipeAgreement.NamedPipeStreamResult.Error.ToString())
                {
                    break;
                }

                counter++;
            }
            while (counter < 3);

            // counter is the number of failed tries. Zero means the first try worked and nothing
            // is logged. Three means every try failed, which is logged as an error. One or two
            // means a later try gave a non-Error reply, which is logged as a warning.
            if (counter > 0)
            {
                if (counter == 3)
                {
                    Log.Error("Maximum communication attempts reached! Message: " + message);
                }
                else
                {
                    Log.Warning("Communication errors occured! Message: " + message);
                }
            }

            return sResult;
        }

        /// <summary>
        /// Turns the reply text into the result enum. Any reply other than OK, not only Error,
        /// becomes Error.
        /// </summary>
        private PipeAgreement.NamedPipeStreamResult SendMessage(string message) 
        {
             return ComPipe(message) == OK ? PipeAgreement.NamedPipeStreamResult.OK : PipeAgreement.NamedPipeStreamResult.Error;
        }
    }
}
