using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace VeldaDor
{
    /// <summary>
    /// Holds one of twelve pulse channels of a counter box: a ring of 30 raw counts with
    /// timestamps, the accumulated normalised volume in dfValue, and the polynomial used to turn
    /// pulse frequency into flow.
    /// </summary>
    public class Counter : IDisposable, ISerializableConfig
    {
        private readonly Component component = new Component();
        private IntPtr handle;
        private bool disposed;
        //Anzahl der Bubbles für einen laufenden Mittelwert
        public const int RINGBUBBERVALUES = 30;

        /// <summary>
        /// Status des Counters
        /// </summary>
        public enum Counterstates
        {
            OK = 0,
            Error = 1
        }

        /// <summary>
        /// Aktueller Status des Counters
        /// </summary>
        public Counterstates State;

        /// <summary>
        /// Der "alte" immer noch aktuelle Wert des Counters
        /// </summary>
        public double dfValue;

        /// <summary>
        /// [0] Parameter des Polynoms
        /// </summary>
        public float dfPolyA;

        /// <summary>
        /// [1] Parameter des Polynoms
        /// </summary>
        public float dfPolyB;

        /// <summary>
        /// [2] Parameter des Polynoms
        /// </summary>
        public float dfPolyC;

        /// <summary>
        /// Leeres Array mit einer festen Größe (30) für den Wert des Counters
        /// </summary>
        public long[] lCounter = new long[RINGBUBBERVALUES];

        /// <summary>
        /// Leeres Array mit einer festen Größe (30) für die Zeitstempel der jeweiligen Counterwerte
        /// </summary>
        public DateTime[] DateCounter = new DateTime[RINGBUBBERVALUES];

        /// <summary>
        /// Der neue aktuelle Wert nach einer Berechnung.
        /// </summary>
        public int iPointer;

        /// <summary>
        /// Aktueller (nicht berechneter) Wert vom Counter
        /// </summary>
        public long lLastRaw;

        /// <summary>
        /// Zeitpunkt der letzten Berechnung 
        /// </summary>
        public DateTime DateLastCalc = DateTime.Now;

        /// <summary>
        /// Fermenternummer
        /// </summary>
        public string stFermenter;

        /// <summary>
        /// Farbwert für den RAW-Wert.
        /// </summary>
        public string stColValue;

        /// <summary>
        /// Farbwert für die RateValue (Berechneter Wert).
        /// </summary>
        public string stColCounter;

        /// <summary>
        /// Info, dass die Zählung über einen Zähler reset ganz vorne angefangen hat.
        /// </summary>
        public bool bReset;

        /// <summary>
        /// Starts with all 30 ring slots at count 0 and the current time, so the first Calcvalue
        /// sees a zero delta until real counts arrive.
        /// </summary>
        public Counter()
        {
            Initialize();
        }

        /// <summary>
        /// Initialize runs first so that the ring and the state are reset before the configured
        /// polynomial, fermenter and colours are copied in.
        /// </summary>
        public Counter(CounterConfig counterConfig)
        {
            Initialize();
            dfPolyA = counterConfig.PolynomParameterA0;
            dfPolyB = counterConfig.PolynomParameterA1;
            dfPolyC = counterConfig.PolynomParameterA2;

            stFermenter = counterConfig.Fermenter;
            // ColorRawValue is stored in stColCounter and ColorValue in stColValue;
            // CounterConfig(Counter) maps them back the same way, so a save followed by a load
            // keeps both colours.
            stColCounter = counterConfig.ColorRawValue;
            stColValue = counterConfig.ColorValue;
        }

        private void Initialize()
        {
            State = Counterstates.OK;
            dfValue = 0;
            dfPolyA = 0;
            dfPolyB = 0;
            dfPolyC = 0;
            iPointer = 0;
            lLastRaw = 0;
            bReset = false;
            stFermenter = string.Empty;
            stColCounter = "0x00cc99";
            stColValue = "0x00cc00";

            for (int i = 0; i < lCounter.Length; i++)
            {
                lCounter[i] = 0;
                DateCounter[i] = DateTime.Now;
            }
        }


        /// <summary>
        /// Freigabe der vom Objekt genutzten Ressourcen
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the first call does any work; managed fields are cleared only when called from
        /// Dispose, while the handle is closed on both paths.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    stFermenter = null;
                    stColCounter = null;
                    stColValue = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        ~Counter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implementierung der WinAPI CloseHandle nach MSDN
        /// </summary>
        [DllImport("Kernel32")]
        private static extern Boolean CloseHandle(IntPtr handle);

        /// <summary>
        /// Funktion zum Kopieren eines Objekts in ein anderes
        /// </summary>
        public static void Clone(Counter Input, ref Counter Output)
        {
            //teilweise als Struct bzw keine Referenzen, teilweise anderes Format als in anderen Counterboxen (weil der Code drumrum anders geschrieben ist), daher kein Vereinheitlichen mit gemeinsamem abstrakten Klassen
            Output.State = Input.State;
            Output.dfValue = Input.dfValue;
            Output.dfPolyA = Input.dfPolyA;
            Output.dfPolyB = Input.dfPolyB;
            Output.dfPolyC = Input.dfPolyC;
            Output.iPointer = Input.iPointer;
            Output.stFermenter = Input.stFermenter;

            // Copies the slot contents into the arrays Output already owns, so Output never shares
            // an array with Input.
            for (int i = 0; i < RINGBUBBERVALUES; i++)
            {
                Output.lCounter[i] = Input.lCounter[i];
                Output.DateCounter[i] = Input.DateCounter[i];
            }

            Output.lLastRaw = Input.lLastRaw;
            Output.stColValue = Input.stColValue;
            Output.stColCounter = Input.stColCounter;
            Output.bReset = Input.bReset;
        }

        /// <summary>
        /// Works on Values.Counters[iCounter], not on this instance, apart from the file access;
        /// the result is added to that counter's dfValue. dfPressure is multiplied by 1000 below,
        /// so it is expected in the unit that gives mbar after that scaling.
        /// </summary>
        public void Calcvalue(ref Counterbox Values, float dfPressure, int iCounter)
        {
            long lCurrentVal = 0;
            long lOldestVal = long.MaxValue; ///=0x7FFFFFFFFFFFFFFF = 9223372036854775807
            TimeSpan time = TimeSpan.FromSeconds(0);
            DateTime OldestDate = DateTime.MaxValue; //MaxValue = 31.12.9999 23:59:59
            DateTime CurrentDate = DateTime.MinValue;
            Counter counter;

            counter = Values.Counters[iCounter];

            //aktuellen Counterwert suchen
            for (int i = 0; i < (RINGBUBBERVALUES - 1); i++)
            {
                if (counter.DateCounter[i] > CurrentDate)
                {
                    CurrentDate = counter.DateCounter[i];
                    lCurrentVal = counter.lCounter[i];
                }
                //Ältesten Counterwert suchen
                if (counter.DateCounter[i] < OldestDate)
                {
                    OldestDate = counter.DateCounter[i];
                    lOldestVal = counter.lCounter[i];
                }
            }

            Tuple<DateTime, long, double> OldestTime = this.GetTimeValuelow(Values.iID, iCounter);
            // The count saved on disk wins whenever it is higher than the oldest count in the
            // ring, and its saved volume then replaces dfValue. A ring still holding zeros after a
            // restart therefore picks up the stored start point.
            if (lOldestVal < OldestTime.Item2) //Wenns eine CSV-File mit älteren Daten gibt, dann nimm diese Daten
            {
                OldestDate = OldestTime.Item1;
                lOldestVal = OldestTime.Item2;
                counter.dfValue = OldestTime.Item3;
            }

            //Wenn ein Counterreset war dann Counter resetten
            if (lCurrentVal < lOldestVal)
            {
                //Wenn ein Counterreset war die Zeiten auch auf den neuesten Timestamp im Ringpuffer setzen
                for (int i = 0; i < (RINGBUBBERVALUES - 1); i++)
                {
                    counter.DateCounter[i] = CurrentDate;
                    counter.lCounter[i] = lCurrentVal;
                }
                lOldestVal = lCurrentVal;
            }
            else
            {
                time = CurrentDate - OldestDate;
                float lTempVal = (float)(lCurrentVal - lOldestVal);

                // Volume is added only when a newer sample exists than the last calculation, so
                // repeated calls without new data add nothing.
                if (CurrentDate > counter.DateLastCalc)
                {
                    // Average pulse rate across the whole ring window. If current and oldest share
                    // a timestamp the time is zero and the result is Infinity or NaN; that case is
                    // caught on the increment further down.
                    double dfFlow = lTempVal / time.TotalSeconds; // Flow über den Gesamt-Delta

                    //dfFlow = (A)*f^1 + (B)*f^2 + (C)*f^3
                    float dfValue = Convert.ToSingle(dfFlow * (counter.dfPolyA + dfFlow * counter.dfPolyB + Math.Pow(dfFlow, 2) * counter.dfPolyC))
                        * Convert.ToSingle((CurrentDate - counter.DateLastCalc).TotalSeconds);

                    counter.DateLastCalc = CurrentDate;

                    //Druckdifferenz per Polynom 3. Grades nach AppNote Krohne BA351, Flowcounter-M10, Seite 5
                    float pdelta = Convert.ToSingle(((0.000809045 * Values.dfTemperature - 0.0109981) * Values.dfTemperature + 0.92339) * Values.dfTemperature + 2.861);
                    //Volumen auf NTP normieren(273,15 K or °C + 273.15)
                    float mbarOffset = Convert.ToSingle(dfValue * (((dfPressure * 1000) - pdelta + 2) / 1013.25) * (273.15 / (Values.dfTemperature + 273.15)));

                    // An invalid accumulated value is replaced rather than added to, so one bad
                    // cycle does not stay in the total.
                    if (double.IsInfinity(counter.dfValue) || double.IsNaN(counter.dfValue))
                        counter.dfValue = mbarOffset;
                    else if (!float.IsInfinity(mbarOffset) && !float.IsNaN(mbarOffset))
                        counter.dfValue += mbarOffset;
                }
            }
            //Ältesten CurrentValue in csv-File schreiben. Damit kann nach Stromausfällen immer eine Berechnung stattfinden
            WriteTimeValuelow(Values.iID, iCounter, OldestDate, lOldestVal, counter.dfValue);
        }

        /// <summary>
        /// Liest die |csv|-Dateien beim PC-Start oder Inbetriebnahme des neuen Counters 
        /// </summary>
        private Tuple<DateTime, long, double> GetTimeValuelow(int iID, int iCounter)
        {
            //Ganz unten, damit diese |CSV|-Datei nicht "rausfliegt" und bei einem eventuellen Absturz gerettet ist.

            string fileName;
            string[] arrayContent;

            string csvpath;

            // The file is named after the box ID and shared by all 12 counters of that box, one
            // line per counter index separated by '\r'.
            csvpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\EvteRex\\";

            DateTime Date = DateTime.Now;
            long lValue = 0;
            double dfValue = 0;

            try
            {
                fileName = csvpath + "ctr_" + iID.ToString() + ".dat";

                using (StreamReader reader = new StreamReader(fileName))
                {
                    arrayContent = reader.ReadToEnd().Split('\r');
                    reader.Close();
                }

                if (arrayContent.Length >= 12)
                {
                    if (arrayContent[iCounter].Contains("Counter_" + iCounter.ToString()))
                    {
                        string[] parts;
                        parts = arrayContent[iCounter].Split(';');
                        // Line layout is "Counter_n;binary DateTime;raw count;volume", the same
                        // layout that WriteTimeValuelow produces.
                        Date = DateTime.FromBinary(Int64.Parse(parts[1]));
                        lValue = Int64.Parse(parts[2]);
                        dfValue = Double.Parse(parts[3]);
                    }
                }
            }
            catch
            {
            }
            return Tuple.Create(Date, lValue, dfValue);
        }

        /// <summary>
        /// Schreibt den kleinsten Counterwert in eine |csv|Datei bzw erstell die |csv|-Datei beim ersten Counterwert
        /// </summary>
        private void WriteTimeValuelow(int iID, int iCounter, DateTime Date, long iValue, double dfValue)
        {
            string fileName;
            string[] arrayContent = new string[12];

            string csvpath;

            csvpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\EvteRex\\";

            fileName = csvpath + "ctr_" + iID.ToString() + ".dat";
            if (File.Exists(fileName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        arrayContent = reader.ReadToEnd().Split('\r');
                        if (arrayContent.Length < 12)
                            arrayContent = new string[12];
                        reader.Close();
                    }
                }
                catch
                {
                }
            }

            // The volume is written with the current culture, and GetTimeValuelow reads it back
            // with the current culture as well, so both ends must run under the same culture.
            arrayContent[iCounter] = "Counter_" + iCounter.ToString() + ";" + Date.ToBinary().ToString() + ";" + iValue.ToString() + ";" + dfValue.ToString();

            using (StreamWriter writer = new StreamWriter(fileName, false))
            {
                // Always writes exactly 12 lines, whatever number of lines was read.
                for (int i = 0; i < 12; i++)
                    writer.Write(arrayContent[i] + "\r");

                writer.Close();
            }
        }

        #region EvteRex
        public SerializedConfig GetConfig()
        {
            return new CounterConfig(this);
        }
        #endregion
    }
}
