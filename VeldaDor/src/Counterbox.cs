using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VeldaDor
{
    /// <summary>
    /// One counter box with exactly 12 counters, plus the temperature and pressure that
    /// Counter.Calcvalue uses to normalise volume.
    /// </summary>
    public class Counterbox : IDisposable, ISerializableConfig, IComLine
    {
        private bool disposed;

        public enum Counterboxtype
        {
            none = 0,
            BACCOM_CB = 1,//previously known as EvteRex Counterbox
            Counterbox = 2
        };

        /// <summary>
        /// CounterBefehle
        /// </summary>
        public enum CounterBefehle
        {
            Read = 0x45,
            Clear = 0x5A
        }


        /// <summary>
        /// Alle Werte der Counterbox (Temperatur, Druck, Alarmstatus, 12x Counterwert, ...)
        /// </summary>
        public Counter[] Counters = new Counter[12];
        /// <summary>
        /// Temperatur
        /// </summary>
        public float dfTemperature;
        /// <summary>
        /// Druck
        /// </summary>
        public float dfPressure;
        /// <summary>
        /// Seriellen Port, angegeben im String.
        /// "None", falls Eintrag nicht genutzt wird.
        /// </summary>
        public string stComport;

        public int ComLineNumber { get; set; }

        /// <summary>
        /// Verweis auf den Namen des seriellen Ports welcher verwendet werden soll.
        /// "None" falls der Eintrag nicht genutzt wird.
        /// </summary>
        public string ComPort { get { return stComport; } }
        /// <summary>
        /// Name der Counterbox, wird für die Zuordnung benutzt.
        /// </summary>
        public string stName;
        /// <summary>
        /// Status der Counterbox.
        /// true = Counter wurde gefunden.
        /// false = Counter wurde nicht gefunden oder nicht richtig initialisiert.
        /// </summary>
        public bool bState;
        /// <summary>
        /// Info, dass die Zählung über einen Zähler reset ganz vorne angefangen hat.
        /// </summary>
        public bool bReset;
        /// <summary>
        /// ID der Counterbox
        /// </summary>
        public int iID;

        public Sensortype Sensortype;

        /// <summary>
        /// Untere Grenze des Messbereichs
        /// </summary>
        public float flMinimum;
        /// <summary>
        /// Obere Grenze des Messbereichs
        /// </summary>
        public float flMaximum;
        /// <summary>
        /// Einheit der Messgröße
        /// </summary>
        public string stUnit;

        public Counterboxtype Boxtype;

        public Counterbox()
        {
            Initialize();
        }

        /// <summary>
        /// Counters beyond the configured list keep their defaults from Initialize. A list with
        /// more than 12 entries throws IndexOutOfRangeException.
        /// </summary>
        public Counterbox(CounterboxConfig counterboxConfig)
        {
            Initialize();
            ComLineNumber = counterboxConfig.ComLineNumber;
            this.stComport = counterboxConfig.ComPort;
            stName = counterboxConfig.Name;
            this.Sensortype = counterboxConfig.Sensortype;
            Boxtype = counterboxConfig.Counterboxtype;
            stUnit = counterboxConfig.Unit;
            flMinimum = counterboxConfig.MinValue;
            flMaximum = counterboxConfig.MaxValue;

            int i = 0;
            foreach (CounterConfig counterConfig in counterboxConfig.CounterConfigList)
            {
                Counters[i] = new Counter(counterConfig);
                i++;
            }
        }

        private void Initialize()
        {
            for (int i = 0; i < Counters.Length; i++)
                Counters[i] = new Counter();
            dfTemperature = 0;
            dfPressure = 0;
            // 0 is the ID before any assignment. It also names the persistence file ctr_0.dat for
            // every box that keeps it.
            iID = 0; //Keine falschen ID's anzeigen
            stComport = string.Empty;
            stName = string.Empty;
            bState = false;
            bReset = false;
            Sensortype = Sensortype.Ingas;
            flMaximum = 0;
            flMinimum = 0;
            stUnit = string.Empty;
            Boxtype = Counterboxtype.Counterbox;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    stComport = null;
                    stName = null;
                    stUnit = null;
                }
                disposed = true;
            }
        }

        ~Counterbox()
        {
            Dispose(false);
        }


        /// <summary>
        /// Funktion zum Kopieren eines Objekts in ein anderes
        /// </summary>
        public static void Clone(Counterbox Input, ref Counterbox Output)
        {
            //teilweise als Struct bzw keine Referenzen, teilweise anderes Format als in anderen Counterboxen (weil der Code drumrum anders geschrieben ist), daher kein Vereinheitlichen mit gemeinsamem abstrakten Klassen
            Output.dfTemperature = Input.dfTemperature;
            Output.dfPressure = Input.dfPressure;
            Output.stComport = Input.stComport;
            Output.ComLineNumber = Input.ComLineNumber;
            Output.stName = Input.stName;
            Output.iID = Input.iID;
            Output.bState = Input.bState;
            Output.bReset = Input.bReset;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.Boxtype = Input.Boxtype;

            // Fixed at 12, matching the size of Counters.
            for (int i = 0; i < 12; i++)
                Counter.Clone(Input.Counters[i], ref Output.Counters[i]);
        }

        /// <summary>
        /// Gibt den Index einer anhand des Namens gesuchten Counterbox aus
        /// </summary>
        /// <param name="Counterboxes"> Array mit Counterboxen</param>
        /// <param name="iNoOfCounters"> Anzahl der einzusehenden Counterboxen </param>
        /// <param name="stName"> Name der Counterbox, welche gefunden werden soll </param>
        /// <returns> Index der gefundenen Counterbox oder -1 wenn nicht gefunden </returns>
        public static int SearchCounter(Counterbox[] Counterboxes, int iNoOfCounters, string stName)
        {
            // Compares names with ordinal equality and returns the first match among the first
            // iNoOfCounters entries; every entry looked at must be non-null.
            for (int i = 0; i < iNoOfCounters; i++)
            {
                if (Counterboxes[i].stName == stName)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Gibt den ersten noch freien Counter an einer Counterbox aus
        /// </summary>
        /// <param name="counterboxes"> Array mit Counterboxen</param>
        /// <param name="iNoOfCounters"> Anzahl der einzusehenden Counterboxen </param>
        /// <returns> Index der gefundenen Counterbox oder -1 wenn nicht gefunden </returns>
        public static int GetFreeCounter(Counterbox[] counterboxes, int iNoOfCounters)
        {
            // An empty name marks an unused slot. A null name does not count as free.
            for (int i = 0; i < iNoOfCounters; i++)
            {
                if (counterboxes[i].stName == "")
                    return i;
            }
            return -1;
        }


        #region EvteRex
        public SerializedConfig GetConfig()
        {
            return new CounterboxConfig(this);
        }
        #endregion
    }

    /// <summary>
    /// Serialisable form of a box. The counters are kept as an ordered list whose position is the
    /// counter index.
    /// </summary>
    public class CounterboxConfig : SerializedConfig
    {
        public int ComLineNumber { get; set; }

        public string ComPort { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public List<CounterConfig> CounterConfigList { get; set; } = new List<CounterConfig>();

        public float MaxValue { get; set; }

        public float MinValue { get; set; }

        public string Unit { get; set; } = string.Empty;

        [XmlElement(Namespace = "Counterbox")]
        public Counterbox.Counterboxtype Counterboxtype { get; set; }

        public Sensortype Sensortype { get; set; } //Counterbox kann nur einen Sensortype anzeigen

        public CounterboxConfig()
        {
        }

        public CounterboxConfig(Counterbox counterbox)
        {
            this.ComPort = counterbox.ComPort;
            this.ComLineNumber = counterbox.ComLineNumber;
            this.Name = counterbox.stName;
            this.Unit = counterbox.stUnit;
            this.MaxValue = counterbox.flMaximum;
            this.MinValue = counterbox.flMinimum;
            this.Counterboxtype = counterbox.Boxtype;
            this.Sensortype = counterbox.Sensortype;

            // Always writes all 12 counters, so a box restored from this config fills every slot.
            for (int i = 0; i < counterbox.Counters.Length; i++)
            {
                this.CounterConfigList.Add(new CounterConfig(counterbox.Counters[i]));
            }
        }
    }
}
