/*
 * Parses text reports from sensors and devices into the records held in a Globalvars instance,
 * with one method per device family. Most methods split the report into lines, keep only lines of
 * the form "Key: value", and write each known key into the record at the given index of the
 * matching array. Sierra data instead arrives as one JSON document, and interface and licence
 * settings arrive as blocks separated by '*'. All the methods write into the Globalvars they are
 * given, and the number conversions use the numberFormatInfo or invariantCulture member. No
 * conversion error is caught here, so a bad value ends the call with the fields stored before it
 * kept.
 */
using System;
using WSMBS;
using WSMBT;

namespace VeldaDor
{
  public partial class NewPipe : IDisposable
  {
    /// <summary>
    /// Fills gv.gSinglesensor[i] from a newline-separated report. Keys must match a case label
    /// exactly, including case and spacing, and unknown keys are ignored. Returns true once at
    /// least one listed key has been stored, and false for an empty report or one with no known
    /// key. An index i outside gSinglesensor throws as soon as the first known key is written.
    /// </summary>
    private bool AnalyzeDataSingle(int i, string stTemp, ref Globalvars gv)
    {
      var bWork = false;
      // Only '\n' separates lines, so for "\r\n" line ends a trailing '\r' stays on the value and
      // becomes part of stored strings or reaches the numeric conversions.
      var words = stTemp.Split('\n');

      foreach (var w in words)
      {
        // Example: "Sensor Port: COM3" gives {"Sensor Port", " COM3"}, and the value becomes
        // "COM3" after trimming. "Time: 12:30" gives three parts and the whole line is dropped, so
        // a value that contains a colon can never be stored.
        var par = w.Split(':');
        if (par.Length == 2)
        {
          // Only leading spaces of the value are removed; the key in par[0] is used untrimmed, so
          // " Sensor Name" would match no case.
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Sensor Name":
              gv.gSinglesensor[i].stName = par[1];
              bWork = true;
              break;
            case "Sensor Fermenter":
              gv.gSinglesensor[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Sensor Type":
              gv.gSinglesensor[i].stSensorName = par[1];
              bWork = true;
              break;
            case "Sensor Port":
              gv.gSinglesensor[i].stPort = par[1];
              bWork = true;
              break;
            case "ComLine":
              // int.Parse throws on empty or non-numeric text instead of keeping the old number,
              // and the fields stored before this line stay changed.
              gv.gSinglesensor[i].ComLineNumber = int.Parse(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Pref ID":
              gv.gSinglesensor[i].iPrefSensorID = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Value":
              gv.gSinglesensor[i].flSignalResult = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Relative":
              // "Sensor Relative" and "Sensor relative Signal" further down both write
              // flSignalRealative, so whichever line comes later in the report wins.
              gv.gSinglesensor[i].flSignalRealative = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Pressure":
              gv.gSinglesensor[i].flPressure = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Pressure Offset":
              gv.gSinglesensor[i].flPressureOffset = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Temperature":
              gv.gSinglesensor[i].flTemperature = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Pressure Source":
              gv.gSinglesensor[i].iPressureSource = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Baudrate 232":
              gv.gSinglesensor[i].iBaudrate232 = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Buffer Size":
              gv.gSinglesensor[i].iBufferSize = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Relay":
              gv.gSinglesensor[i].iRelay = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor ID":
              gv.gSinglesensor[i].iSensorID = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Serial Number":
              gv.gSinglesensor[i].stSerialNumber = par[1];
              bWork = true;
              break;
            case "Sensor State":
              // The state arrives as text and is mapped by Blue232.StringToState, while Function
              // below arrives as a number.
              gv.gSinglesensor[i].State = Blue232.StringToState(par[1]);
              bWork = true;
              break;
            case "Sensor Operation Hours":
              gv.gSinglesensor[i].iOperationHours = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Last Factory Visit":
              gv.gSinglesensor[i].iLastFactoryVisit = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor 2 point calb value":
              gv.gSinglesensor[i].fl2PointCalibValue = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Analog out":
              gv.gSinglesensor[i].flAnalogOut = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Analog lower limit":
              gv.gSinglesensor[i].flAnalogLowerLimit = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Analog upper limit":
              gv.gSinglesensor[i].flAnalogUpperLimit = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Analog slope":
              gv.gSinglesensor[i].flAnalogSlope = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Analog Offset":
              gv.gSinglesensor[i].flAnalogOffset = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor First calibration Value":
              gv.gSinglesensor[i].flValueFirstCalib = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor relative Signal":
              gv.gSinglesensor[i].flSignalRealative = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor hr at last 1pt calib":
              gv.gSinglesensor[i].iLast1PtCalib = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor no of 1pt calib":
              gv.gSinglesensor[i].i1PtCalibCounter = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor last 2pt calib":
              gv.gSinglesensor[i].iLast2PtCalib = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor no of 2pt calib":
              gv.gSinglesensor[i].i2PtCalibCounter = Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Gas":
              gv.gSinglesensor[i].stGas = par[1];
              bWork = true;
              break;
            case "Sensor Worker":
              gv.gSinglesensor[i].stWorker = par[1];
              bWork = true;
              break;
            case "Sensor 1pt Korr":
              gv.gSinglesensor[i].fl1PtKorr = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor 2pt Korr":
              gv.gSinglesensor[i].fl2PtKorr = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "min":
              gv.gSinglesensor[i].flMinimum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "max":
              gv.gSinglesensor[i].flMaximum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Unit":
              gv.gSinglesensor[i].stUnit = par[1];
              bWork = true;
              break;
            case "Function":
              // The integer is cast straight to Sensortype; a C# enum cast does not check that the
              // number names a defined member, so unknown codes are stored as they are.
              gv.gSinglesensor[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "ColorPressure":
              gv.gSinglesensor[i].stColPressure = par[1];
              bWork = true;
              break;
            case "ColorValue":
              gv.gSinglesensor[i].stColValue = par[1];
              bWork = true;
              break;
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// Same line format as AnalyzeDataSingle, but for gv.gScale[i] and a smaller set of keys. Here
    /// "Sensor Port" fills stComport, and the state arrives as a number cast to Scalestate. The
    /// result is true once any listed key was stored.
    /// </summary>
    private bool AnalyzeDataScale(int i, string stTemp, ref Globalvars gv)
    {
      var bWork = false;
      var words = stTemp.Split('\n');

      foreach (var w in words)
      {
        var par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Sensor Name":
              gv.gScale[i].stName = par[1];
              bWork = true;
              break;
            case "Sensor Fermenter":
              gv.gScale[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Sensor Port":
              gv.gScale[i].stComport = par[1];
              bWork = true;
              break;
            case "ComLine":
              // Unlike the other numbers in this method, ComLine is converted without
              // numberFormatInfo, so the current culture's format rules apply.
              gv.gScale[i].ComLineNumber = Convert.ToInt32(par[1]);
              bWork = true;
              break;
            case "Sensor Value":
              gv.gScale[i].flActualResult = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "min":
              gv.gScale[i].flMinimum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "max":
              gv.gScale[i].flMaximum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Unit":
              gv.gScale[i].stUnit = par[1];
              bWork = true;
              break;
            case "Function":
              gv.gScale[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor State":
              // As with the Sensortype cast, any integer is accepted as a Scalestate without a
              // range check.
              gv.gScale[i].State = (Scalestate)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "ScaleType":
              gv.gScale[i].ScaleType = par[1];
              bWork = true;
              break;
            case "ColorValue":
              gv.gScale[i].stColValue = par[1];
              bWork = true;
              break;
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// The streamed payload is one JSON document. It is deserialized with
    /// Sierra.DeserializeFromJson and copied by Sierra.Clone into the existing slot
    /// gv.gSierra[sensorNumber]. The method returns true whenever those calls return, whatever the
    /// content was, so callers cannot tell an empty update from a full one.
    /// </summary>
    private static bool AnalyzeDataSierra(int sensorNumber, string streamedData, ref Globalvars gv)
    {
      Sierra.Clone(Sierra.DeserializeFromJson(streamedData), ref gv.gSierra[sensorNumber]);
      return true;
    }

    /// <summary>
    /// Fills gv.gHamilton[i]. Besides the fixed keys, it handles indexed "Sensor Value" lines that
    /// set per-channel entries of the Values array. Only the fixed keys, other than channelMask,
    /// set the result to true.
    /// </summary>
    private bool AnalyzeDataHamilton(int i, string stTemp, ref Globalvars gv)
    {
      bool bWork = false;
      // (char)10 is '\n', the same separator the other methods use.
      string[] words = stTemp.Split((char)10);
      int j;
      foreach (string w in words)
      {
        string[] par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Sensor Name":
              gv.gHamilton[i].stName = par[1];
              bWork = true;
              break;
            case "Sensor Fermenter":
              gv.gHamilton[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Sensor Comport":
              gv.gHamilton[i].stComPort = par[1];
              bWork = true;
              break;
            case "ComLine":
              // TryParse leaves the old ComLineNumber in place for non-numeric text, and such a
              // line does not count toward the return value.
              if(int.TryParse(par[1], out j))
              {
                gv.gHamilton[i].ComLineNumber = j;
                bWork = true;
              }
              break;
            case "Sensor Sensortype":
              // The next three keys arrive as integers and are cast to enums or stored unsigned;
              // Convert.ToUInt32 throws OverflowException for negative text.
              gv.gHamilton[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor ModState":
              gv.gHamilton[i].ModbusRTUState = (WSMBS.Result)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor ModAdd":
              gv.gHamilton[i].iModbusAddress = Convert.ToUInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor RFID":
              // The RFID value is parsed as a 64-bit unsigned number.
              gv.gHamilton[i].lrfAddress = Convert.ToUInt64(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Type":
              gv.gHamilton[i].Type = (HamType)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Sensor PartNumber":
              gv.gHamilton[i].stPartNumber = par[1];
              bWork = true;
              break;
            case "Sensor SensorName":
              gv.gHamilton[i].stSensorName = par[1];
              bWork = true;
              break;
            case "Sensor SensorID":
              gv.gHamilton[i].stSensorID = par[1];
              bWork = true;
              break;
            case "Sensor channelMask":
              // channelMask is stored without setting bWork, so a report holding only this key
              // returns false. It is also converted without numberFormatInfo.
              gv.gHamilton[i].channelMask = Convert.ToUInt32(par[1]);
              break;

            default:
              // Handles the indexed lines. Example: "Sensor Value 2 max: 14.5" splits into
              // {"Sensor","Value","2","max"}, so j2 = 2 and Values[2].dfmax = 14.5. "Sensor Value
              // 2: 7.1" has only three words and goes to Values[2].dfErg. None of these lines set
              // bWork.
              if (par[0].StartsWith("Sensor Value"))
              {
                string[] sa = par[0].Split(' ');
                if (sa.Length > 2)
                {
                  // Convert.ToInt32 throws if the third word is not a number, for example with a
                  // key such as "Sensor Value x".
                  int j2 = Convert.ToInt32(sa[2]);
                  // For an index outside Values, this break leaves the outer switch and the line
                  // is dropped with no error.
                  if (j2 < 0 || j2 >= gv.gHamilton[i].Values.Length)
                    break;
                  if (sa.Length > 3)
                  {
                    // Unknown fourth words fall through this switch and nothing is stored.
                    switch (sa[3])
                    {
                      case "min": //min
                        gv.gHamilton[i].Values[j2].dfmin = Convert.ToSingle(par[1], numberFormatInfo);
                        break;

                      case "max": //max
                        gv.gHamilton[i].Values[j2].dfmax = Convert.ToSingle(par[1], numberFormatInfo);
                        break;

                      case "Name": //Name
                        gv.gHamilton[i].Values[j2].stName = par[1];
                        break;

                      case "Color":
                        gv.gHamilton[i].Values[j2].stColValue = par[1];
                        break;

                      case "Unit":
                        // Unit and State are stored as unsigned numeric codes, not as text.
                        gv.gHamilton[i].Values[j2].wUnit = Convert.ToUInt32(par[1], numberFormatInfo);
                        break;

                      case "State":
                        gv.gHamilton[i].Values[j2].wState = Convert.ToUInt32(par[1], numberFormatInfo);
                        break;
                    }

                  }
                  else
                    gv.gHamilton[i].Values[j2].dfErg = Convert.ToSingle(par[1], numberFormatInfo);
                }
              }




              break;
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// Fills gv.gVCount[i] from "Key: value" lines in the same way as the other readers, and
    /// returns true once any listed key has been seen.
    /// </summary>
    private bool AnalyzeDataVCount(int i, string stTemp, ref Globalvars gv)
    {
      bool bWork = false;
      string[] words = stTemp.Split((char)10);
      foreach (var w in words)
      {
        var par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Sensor Name":
              gv.gVCount[i].stName = par[1];
              bWork = true;
              break;
            case "Sensor Fermenter":
              gv.gVCount[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Sensor Comport":
              gv.gVCount[i].stComPort = par[1];
              bWork = true;
              break;
            case "ComLine":
              // Unlike the Hamilton reader, a ComLine that fails TryParse keeps the old number but
              // still sets bWork to true below.
              if (int.TryParse(par[1], out int ComLine))
                gv.gVCount[i].ComLineNumber = ComLine;

              bWork = true;
              break;
            case "Sensor Sensortype":
              // The numeric fields below use this.numberFormatInfo, the same member the other
              // methods reach without "this".
              gv.gVCount[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor ModState":
              gv.gVCount[i].ModbusRTUState = (WSMBS.Result)Convert.ToInt32(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor ModAdd":
              gv.gVCount[i].iModbusAddress = Convert.ToUInt32(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor SensorID":
              gv.gVCount[i].iID = Convert.ToInt32(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor min":
              gv.gVCount[i].dfmin = Convert.ToSingle(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor max":
              gv.gVCount[i].dfmax = Convert.ToSingle(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Volume":
              gv.gVCount[i].flVolume = Convert.ToSingle(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Pressure":
              gv.gVCount[i].flPressure = Convert.ToSingle(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            case "Sensor Temperature":
              gv.gVCount[i].flTemperature = Convert.ToSingle(par[1], this.numberFormatInfo);
              bWork = true;
              break;
            // The three color keys each set the color for one displayed quantity: volume, pressure
            // and temperature.
            case "Sensor Color Volume":
              gv.gVCount[i].stColVolume = par[1];
              bWork = true;
              break;
            case "Sensor Color Pressure":
              gv.gVCount[i].stColPressure = par[1];
              bWork = true;
              break;
            case "Sensor Color Temperature":
              gv.gVCount[i].stColTemperature = par[1];
              bWork = true;
              break;
            case "Sensor Unit":
              gv.gVCount[i].stUnit = par[1];
              bWork = true;
              break;
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// Fills gv.gKryo[i]. Most keys carry a "Kryo" prefix, while min, max, Unit, the two color keys
    /// and Function are unprefixed. Text-coded fields are mapped by Kryostat and Fremdsensor helper
    /// methods. Returns true once any listed key was stored.
    /// </summary>
    private bool AnalyzeDataKryo(int i, string stTemp, ref Globalvars gv)
    {
      Fremdsensor fs;
      bool bWork = false;
      string[] words = stTemp.Split((char)10);
      foreach (var w in words)
      {
        var par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Kryo Name":
              gv.gKryo[i].stName = par[1];
              bWork = true;
              break;
            case "Kryo Fermenter":
              gv.gKryo[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Kryo Port":
              // "Kryo Port" and "Kryo IP" both write stPort, so the later of the two lines in a
              // report decides its value.
              gv.gKryo[i].stPort = par[1];
              bWork = true;
              break;
            case "Kryo ComLine":
              // int.Parse is used without a format provider and throws on non-numeric text.
              gv.gKryo[i].ComLineNumber = int.Parse(par[1]);
              bWork = true;
              break;
            case "Kryo IP":
              gv.gKryo[i].stPort = par[1];
              bWork = true;
              break;
            case "Kryo Porttype":
              // Port type, protocol, state and mode arrive as text and are mapped by Kryostat's
              // StringTo helpers.
              gv.gKryo[i].Porttype = Kryostat.StringToType(par[1]);
              bWork = true;
              break;
            case "Kryo Type":
              gv.gKryo[i].Protocol = Kryostat.StringToProtocol(par[1]);
              bWork = true;
              break;
            case "Kryo Setpoint":
              gv.gKryo[i].dfSetpoint = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Kryo Value":
              gv.gKryo[i].dfActualTemperature = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Kryo State":
              gv.gKryo[i].Status = Kryostat.StringToState(par[1]);
              bWork = true;
              break;
            case "Kryo Mode":
              gv.gKryo[i].Mode = Kryostat.StringToMode(par[1]);
              bWork = true;
              break;
            case "Kryo Writeable":
              fs = new Fremdsensor();
              // Convert.ToBoolean(string) accepts "True" or "False" in any case, with surrounding
              // white space, and throws FormatException for any other text.
              gv.gKryo[i].bWriteable = Convert.ToBoolean(par[1]);
              bWork = true;
              fs.Dispose();
              break;

            case "Kryo Outtype":
              // The output type text is mapped by Fremdsensor.StringToOuttype.
              gv.gKryo[i].OutputType = Fremdsensor.StringToOuttype(par[1]);
              bWork = true;
              break;
            case "Kryo Outsource":
              gv.gKryo[i].stSource = par[1];
              bWork = true;
              break;
            case "Kryo Outvalue":
              fs = new Fremdsensor();
              gv.gKryo[i].dfOutValue = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              fs.Dispose();
              break;
            case "min":
              gv.gKryo[i].flMinimum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "max":
              gv.gKryo[i].flMaximum = Convert.ToSingle(par[1], numberFormatInfo);
              bWork = true;
              break;
            case "Unit":
              gv.gKryo[i].stUnit = par[1];
              bWork = true;
              break;
            case "ColorSetpoint":
              gv.gKryo[i].stColSetpoint = par[1];
              bWork = true;
              break;
            case "ColorValue":
              gv.gKryo[i].stColValue = par[1];
              bWork = true;
              break;
            case "Function":
              gv.gKryo[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], numberFormatInfo);
              bWork = true;
              break;
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// Fills gv.gSoftsensor[i]. All conversions use invariantCulture, so decimals must use '.',
    /// whatever the machine's culture. Besides the fixed keys, it handles indexed "Sensor Data ..."
    /// and "Sensor Parameter ..." lines for the Values and Parameter arrays. Only the fixed keys
    /// set the result to true.
    /// </summary>
    private static bool AnalyzeDataSoft(int i, string stTemp, ref Globalvars gv)
    {
      var bWork = false;
      var words = stTemp.Split('\n');

      foreach (var w in words)
      {
        var par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          switch (par[0])
          {
            case "Sensor Name":
              gv.gSoftsensor[i].stName = par[1];
              bWork = true;
              break;
            case "Sensor Fermenter":
              gv.gSoftsensor[i].stFermenter = par[1];
              bWork = true;
              break;
            case "Sensor State":
              // The culture argument plays no part in parsing booleans; only "True" or "False" in
              // any case are accepted.
              gv.gSoftsensor[i].bState = Convert.ToBoolean(par[1], invariantCulture);
              bWork = true;
              break;
            case "Sensor Running":
              gv.gSoftsensor[i].bRunning = Convert.ToBoolean(par[1], invariantCulture);
              bWork = true;
              break;
            case "Sensor Plugin":
              gv.gSoftsensor[i].stPlugin = par[1];
              bWork = true;
              break;
            case "Sensor #Parameter":
              gv.gSoftsensor[i].iParameter = Convert.ToInt32(par[1], invariantCulture);
              bWork = true;
              break;
            case "Sensor #Value":
              gv.gSoftsensor[i].iValues = Convert.ToInt32(par[1], invariantCulture);
              bWork = true;
              break;
            case "Sensor Formula":
              gv.gSoftsensor[i].stFormula = par[1];
              bWork = true;
              break;
            case "min":
              gv.gSoftsensor[i].flMinimum = Convert.ToSingle(par[1], invariantCulture);
              bWork = true;
              break;
            case "max":
              gv.gSoftsensor[i].flMaximum = Convert.ToSingle(par[1], invariantCulture);
              bWork = true;
              break;
            case "Unit":
              gv.gSoftsensor[i].stUnit = par[1];
              bWork = true;
              break;
            case "Function":
              gv.gSoftsensor[i].Sensortype = (Sensortype)Convert.ToInt32(par[1], invariantCulture);
              bWork = true;
              break;
            default:
              {
                // The indexed keys are matched with Contains, and the fourth word is the index.
                // Example: "Sensor Data Value 5: 1.25" splits into {"Sensor","Data","Value","5"},
                // so Values[5].dfValue = 1.25. A matching key with fewer than four words throws
                // IndexOutOfRangeException at ww[3], and a non-numeric fourth word throws
                // FormatException.
                if (par[0].Contains("Sensor Data Value"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  // Indexes from 0 to 63 are accepted; any other index drops the line silently.
                  // The same bound guards both the Values and the Parameter array.
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Values[j].dfValue = Convert.ToSingle(par[1], invariantCulture);
                }
                else if (par[0].Contains("Sensor Data Name"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Values[j].stName = par[1];
                }
                else if (par[0].Contains("Sensor Data Color"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Values[j].stColValue = par[1];
                }
                else if (par[0].Contains("Sensor Data Unit"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Values[j].stUnit = par[1];
                }
                else if (par[0].Contains("Sensor Parameter Type"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                  {
                    var sa = new Softsensor();
                    // The parameter type text is mapped by Softsensor.StringToParameter.
                    gv.gSoftsensor[i].Parameter[j].Type = Softsensor.StringToParameter(par[1]);
                    sa.Dispose();
                  }
                }
                else if (par[0].Contains("Sensor Parameter Default"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Parameter[j].dfDefault = Convert.ToSingle(par[1], invariantCulture);
                }
                else if (par[0].Contains("Sensor Parameter Name"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Parameter[j].stName = par[1];
                }
                else if (par[0].Contains("Sensor Parameter Source"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Parameter[j].stSensor = par[1];
                }
                else if (par[0].Contains("Sensor Parameter Value"))
                {
                  var ww = par[0].Split(' ');
                  var j = Convert.ToInt32(ww[3], invariantCulture);
                  if (j < 64 && j >= 0)
                    gv.gSoftsensor[i].Parameter[j].dfParameter = Convert.ToSingle(par[1], invariantCulture);
                }
                break;
              }
          }
        }
      }
      return bWork;
    }

    /// <summary>
    /// Reads interface configuration and licence settings from one text. Block i configures
    /// gv.gComInterface[i], and the block right after the last interface holds the software-key
    /// lines. Returns true once any interface setting or named licence setting was stored;
    /// "Software Key ID" lines do not count.
    /// </summary>
    private bool AnalyzeInterfaces(string stTemp, Globalvars gv)
    {
      bool bWork = false;
      // Example: with NO_OF_INTERFACES = 4, "A*B*C*D*E" gives blocks A to D for interfaces 0 to 3
      // and E for the licence block. Any blocks after E are ignored.
      var StType = stTemp.Split('*');

      // The loop stops at whichever is shorter, so a text with fewer blocks leaves the remaining
      // interfaces unchanged.
      for (int i = 0; i < gv.NO_OF_INTERFACES && i < StType.Length; i++)
      {
        var words = StType[i].Split((char)10);
        foreach (var w in words)
        {
          var par = w.Split(':');
          if (par.Length == 2)
          {
            par[1] = par[1].TrimStart(' ');
            switch (par[0])
            {
              case "Com Port Name":
                gv.gComInterface[i].Config.stComPortName = par[1];
                bWork = true;
                break;
              // Both "Type" and "Interface Type" are accepted for the same setting, and
              // InterfaceProperty.GetInterfaceType maps the text.
              case "Type":
              case "Interface Type":
                gv.gComInterface[i].Config.iIntType = InterfaceProperty.GetInterfaceType(par[1]);
                bWork = true;
                break;
              case "Parity":
                // Parity and stop bits are parsed as 16-bit integers and throw OverflowException
                // outside the Int16 range.
                gv.gComInterface[i].Config.iParity = Convert.ToInt16(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Stopp":
                gv.gComInterface[i].Config.iStoppbits = Convert.ToInt16(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Baudrate":
                gv.gComInterface[i].Config.iBaudrate = Convert.ToInt32(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Enabled":
                gv.gComInterface[i].Config.Enabled = Convert.ToBoolean(par[1], numberFormatInfo);
                bWork = true;
                break;
            }
          }
        }
      }
      // If there is no block after the interfaces, an empty array is used and the licence loop
      // does not run.
      var words1 = StType.Length > gv.NO_OF_INTERFACES ? StType[gv.NO_OF_INTERFACES].Split((char)10) : new string[0];
      foreach (var w in words1)
      {
        var par = w.Split(':');
        if (par.Length == 2)
        {
          par[1] = par[1].TrimStart(' ');
          // Key lines name a slot and a part. Example: "Software Key ID 2 c: 4711" splits the key
          // into {"Software","Key","ID","2","c"}, so offset is 2, and part c writes
          // gKey.Keys[2].Keys[2] = 4711. Parts a to d select entries 0 to 3; any other letter
          // stores nothing. These lines never set bWork.
          if (par[0].Contains("Software Key ID"))
          {
            var key = par[0].Split(' ');
            // Keys with fewer than five words are skipped, which keeps key[4] from throwing.
            if (key.Length < 5)
              continue;
            switch (key[4])
            {
              case "a":
                {
                  // Convert.ToUInt16 throws on non-numeric or negative text, so only the upper
                  // bound needs the check below. Offsets at or past gKey.Keys.Length are ignored.
                  var offset = Convert.ToUInt16(key[3]);
                  if (offset < gv.gKey.Keys.Length)
                    gv.gKey.Keys[offset].Keys[0] = Convert.ToUInt32(par[1], numberFormatInfo);
                  break;
                }
              case "b":
                {
                  var offset = Convert.ToUInt16(key[3]);
                  if (offset < gv.gKey.Keys.Length)
                    gv.gKey.Keys[offset].Keys[1] = Convert.ToUInt32(par[1], numberFormatInfo);
                  break;
                }
              case "c":
                {
                  var offset = Convert.ToUInt16(key[3]);
                  if (offset < gv.gKey.Keys.Length)
                    gv.gKey.Keys[offset].Keys[2] = Convert.ToUInt32(par[1], numberFormatInfo);
                  break;
                }
              case "d":
                {
                  var offset = Convert.ToUInt16(key[3]);
                  if (offset < gv.gKey.Keys.Length)
                    gv.gKey.Keys[offset].Keys[3] = Convert.ToUInt32(par[1], numberFormatInfo);
                  break;
                }
            }
          }
          else
          {
            // Named licence settings, matched exactly like the sensor keys.
            switch (par[0])
            {
              case "Software Key Log":
                gv.gKeyState.bLog = Convert.ToBoolean(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Software Key OPC":
                gv.gKeyState.bOPC = Convert.ToBoolean(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Software Key OUR":
                gv.gKeyState.bOUR = Convert.ToBoolean(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Software Key Fermenter":
                // The fermenter count is parsed as a 16-bit integer.
                gv.gKeyState.iFermenter = Convert.ToInt16(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "Dongle ID":
                // The dongle ID is stored as an unsigned 32-bit number; negative text throws.
                gv.gDongleID = Convert.ToUInt32(par[1], numberFormatInfo);
                bWork = true;
                break;
              case "X86DIR":
                gv.gKeyState.stX86Path = par[1];
                bWork = true;
                break;
            }
          }
        }
      }
      return bWork;
    }
  }
}
