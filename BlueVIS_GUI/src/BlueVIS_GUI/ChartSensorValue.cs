/*
 * Keeps chart colours and per-sensor time series for SciChart charts. ChartColor maps sensor type
 * names, taken from VeldaDor.Sensortype members, and a few unit strings to hex colour strings.
 * ChartSensorValue wraps one Sensor and an XyDataSeries of DateTime against double. Callers pass
 * dictionaries keyed by seconds since 1970, which are sorted, turned into dates and appended. A
 * queue of appended dates decides which point to drop once the series reaches its size limit, and
 * each change raises PropertyChanged for DataSeries so bound charts refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SciChart.Charting.Model.ChartSeries;
using BlueVIS_Middleware;
using EvteRexLogger;
using System.Linq;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.Axes;

namespace BlueVIS_GUI
{
    static public class ChartColor
    {
        /// <summary>
        /// Keys are the names as produced by ToString, plus unit strings, so a lookup must use
        /// exactly that text; because the initializer calls Add, a key listed twice would throw
        /// when the class is first used.
        /// </summary>
        static public readonly Dictionary<string, string> lineColorFromSensorType = new Dictionary<string, string>()
        {
            {VeldaDor.Sensortype.Ingas.ToString(), "#4169e1" },
            {VeldaDor.Sensortype.Massflow_in.ToString(), "#b0e0e6" },
            {VeldaDor.Sensortype.Outgas.ToString(), "#ff0000" },
            {VeldaDor.Sensortype.Massflow_out.ToString(), "#ff6347" },
            {VeldaDor.Sensortype.pH.ToString(), "#800000" },
            {VeldaDor.Sensortype.pO2.ToString(), "#ff0000" },
            {VeldaDor.Sensortype.pCO2.ToString(), "#ffa500" },
            {VeldaDor.Sensortype.Glucose.ToString(), "#ff8c00" },
            {VeldaDor.Sensortype.Lactate.ToString(), "#9932cc" },
            {VeldaDor.Sensortype.Stirrer.ToString(), "#708090" },
            {VeldaDor.Sensortype.Pump.ToString(),"#4682b4" },
            {VeldaDor.Sensortype.Softsensor.ToString(), "#008080" },
            {VeldaDor.Sensortype.Thermostat.ToString(), "#a0522d" },
            {VeldaDor.Sensortype.CH4.ToString(),"#808000" },
            {VeldaDor.Sensortype.H2.ToString(), "#008000" },
            {VeldaDor.Sensortype.CO.ToString(),"#00ff00" },
            {VeldaDor.Sensortype.Ethanol.ToString(),"#ff00ff" },
            {VeldaDor.Sensortype.Additional.ToString(), "#800080" },
            {VeldaDor.Sensortype.Pressure.ToString(), "#9400d3" },
            {VeldaDor.Sensortype.Temperature.ToString(), "#0000ff" },
            {VeldaDor.Sensortype.Counter.ToString(), "#00ffff" },
            {VeldaDor.Sensortype.Humidity.ToString(), "#008080" },
            {VeldaDor.Sensortype.undefined.ToString(), "#000000" },
            {"%", "#4169e1" },
            {"Vol %", "#b0e0e6" },
            {"°C", "#ff0000" },
            {"bar", "#ff6347" },
        };

       


    }//END



    class ChartSensorValue : INotifyPropertyChanged
    {
        private IXyDataSeries<DateTime, double> _dataSeries;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Starts true and raises PropertyChanged on every set, even when the value does not
        /// change.
        /// </summary>
        private bool _inChart = true;
        public bool InChart
        {
            get { return _inChart; }
            set
            {
                _inChart = value;
                changed("InChart");
            }
        }

        /// <summary>
        /// queueSize sets both the queue's initial capacity and the series' FifoCapacity;
        /// AcceptsUnsortedData lets a later batch append dates older than points already in the
        /// series. The sensor's Name becomes the series name shown in the chart.
        /// </summary>
        public ChartSensorValue(Sensor sensor, int queueSize = 1000)
        {
            _sensor = sensor;
            _queueSize = queueSize;
            _queue = new Queue<DateTime>(queueSize);
            _dataSeries = new XyDataSeries<DateTime, double>();
            this._dataSeries.FifoCapacity = _queueSize;
            this._dataSeries.AcceptsUnsortedData = true;
            this._dataSeries.SeriesName = sensor.Name;
        }

        /// <summary>
        /// Largest whole second seen across all appended keys; it stays 0 until a key above 0 is
        /// added, so keys at or before the epoch never change it.
        /// </summary>
        private int _lastTime = 0;
        public int LastTime
        {
            get { return _lastTime; }
        }

        private Sensor _sensor;

        public Sensor Sensor
        {
            get { return _sensor; }
        }

        public IXyDataSeries<DateTime, double> DataSeries
        {
            get
            {
                return _dataSeries;
            }
            set
            {
                this._dataSeries = value;
                changed("DataSeries");
            }
        }

        /// <summary>
        /// Clears the series, then appends dict the same way as addValueToDataSeries, which already
        /// raises DataSeries, so the event is raised a second time here.
        /// </summary>
        public void setDataSeries(Dictionary<double, double> dict)
        { 
            _dataSeries.Clear();

            addValueToDataSeries(dict);
            changed("DataSeries");
        }

        /// <summary>
        /// Dates in the order they were appended, used to find the oldest point to remove once the
        /// series is full.
        /// </summary>
        private Queue<DateTime> _queue;
        private int _queueSize;

        public void addValueToDataSeries(Dictionary<double, double> dict)
        {
            // Keys are seconds since this epoch date; sorting the keys first means each batch is
            // appended in ascending time.
            DateTime t = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            List<double> s = dict.Keys.ToList<double>();
            s.Sort();

            foreach (double x in s)
            {
                // Fractional seconds are truncated for the point's date, e.g. 1700000000.9 becomes
                // 1700000000.
                int time = (int)x;
                DateTime date = t.AddSeconds(System.Convert.ToDouble(time));
                // Only when a limit is set and the series holds exactly queueSize points is the
                // earliest appended date dequeued and removed, e.g. with queueSize 3 and points at
                // 10, 20 and 30, appending 40 first removes the point at 10.
                if (this._queueSize > 0 && this._dataSeries.Count == _queueSize && _queue.Count > 0)
                {
                    DateTime toBeRemoved = _queue.Dequeue();
                    this._dataSeries.Remove(toBeRemoved);
                }

                // The value is looked up with the original key.
                this._dataSeries.Append(date, dict[x]);
                _queue.Enqueue(date);

                if (time > _lastTime)
                {
                    _lastTime = time;
                }

            }//END foreach

            changed("DataSeries");
        }

        private void changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

    }//END
}
