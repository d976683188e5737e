/*
 * Exports sensor values for chosen fermenters over a time range to a CSV file and reports start,
 * progress and finish through three events. StartExport fetches the sensor list, pulls each
 * sensor's values one hour window at a time so progress can be shown between windows, and then
 * writes the lines built by SensorList.ToCsv. Cancellation is checked before every query and
 * before writing. A cancel ends the export with a final progress message, while any other
 * exception is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace BlueVisExport
{
    public class Exporter
    {
        public delegate void ExportStartedHandler(object sender, ExportStartedEventArgs e);
        public delegate void ExportFinishedHandler(object sender, ExportFinishedEventArgs e);
        public delegate void ExportProgressChangedHandler(object sender, ExportProgressChangedEventArgs e);

        public event ExportStartedHandler         ExportStarted;
        public event ExportFinishedHandler        ExportFinished;
        public event ExportProgressChangedHandler ExportProgressChanged;

        public Database       BlueVisDatabase { get; private set; } = new Database();
        /// <summary>
        /// Replaced on each StartExport; afterwards it holds the sensors with their fetched values.
        /// </summary>
        public List<Sensor>   SensorList      { get; private set; } = new List<Sensor>();

        public static ILog<Exporter> Log { get; } = LogProvider.GetLogger().GetService<ILog<Exporter>>();

        public Exporter()
        {
            
        }

        public void StartExport(List<Fermenter> fermenterList, DateTime from, DateTime to, string filePath, CancellationToken ct)
        {
            try
            {
                Log.Information($"Export to {Path.GetFileName(filePath)} started!");

                OnExportStarted(new ExportStartedEventArgs("Export to " + Path.GetFileName(filePath) + " started!"));

                SensorList = BlueVisDatabase.GetSensorList(fermenterList);
                // The UTC offset of local time at the window start. It is recomputed every hour,
                // so after a daylight-saving change, e.g. +01:00 to +02:00, later windows use the
                // new offset.
                var tz              = TimeZoneInfo.Local.GetUtcOffset(from);
                var tmpTimestamp    = from;
                var diff            = to - from;
                // Whole hours, truncated: 2.5 hours gives 2. It is used only as the divisor for
                // progress.
                var totalHourCount  = (int)diff.TotalHours;

                // grab data from MySQL in intervals of a single hour for better performance (and for display of progress information)
                while (tmpTimestamp.AddHours(1) < to)
                {
                    foreach (var sensor in SensorList)
                    {
                        IsCancellationRequested(ct);
                        OnExportProgressChanged(new ExportProgressChangedEventArgs($"Retrieving data from {tmpTimestamp} of {sensor.Name} - {sensor.Element}"));
                        // The query excludes both bounds, so each window after the first starts one second
                        // before its hour: the windows meet and every value comes out once.
                        sensor.ValueList.AddRange(BlueVisDatabase.GetValuesFromSensor(sensor, tmpTimestamp == from ? from : tmpTimestamp.AddSeconds(-1), tmpTimestamp.AddHours(1), tz));
                    }

                    // Percent done before this window's hour is counted. For 00:00 to 10:00,
                    // totalHourCount is 10, so the report at 08:00 is (10 - 2) * 100 / 10 = 80.
                    // The loop runs only when the range exceeds an hour, so the divisor is at
                    // least 1 here.
                    OnExportProgressChanged(new ExportProgressChangedEventArgs(null, (int)((totalHourCount - (to - tmpTimestamp).TotalHours) * 100.0d / totalHourCount)));
                    tmpTimestamp = tmpTimestamp.AddHours(1);
                    // The offset is taken one minute into the new hour, so the next window uses
                    // the offset in force just after its start.
                    tz           = TimeZoneInfo.Local.GetUtcOffset(tmpTimestamp.AddMinutes(1));
                }

                // grab remaining time
                foreach (var sensor in SensorList)
                {
                    IsCancellationRequested(ct);
                    OnExportProgressChanged(new ExportProgressChangedEventArgs($"Retrieving data from from {tmpTimestamp} of {sensor.Name} - {sensor.Element}"));
                    // This window ends at to. If the loop never ran, tmpTimestamp still equals
                    // from and the window starts exactly at from.
                    sensor.ValueList.AddRange(BlueVisDatabase.GetValuesFromSensor(sensor, tmpTimestamp == from ? from : tmpTimestamp.AddSeconds(-1), to, tz));
                }

                // A range under one hour truncates to 0, so 100 is reported instead of dividing.
                // In the 10-hour example tmpTimestamp ends at 09:00, giving 90 before the final
                // 100.
                if (totalHourCount > 0)
                {
                    OnExportProgressChanged(new ExportProgressChangedEventArgs(null, (int)((totalHourCount - (to - tmpTimestamp).TotalHours) * 100.0d / totalHourCount)));
                }
                else
                {
                    OnExportProgressChanged(new ExportProgressChangedEventArgs(null, 100));
                }

                // write data to csv file
                if (SensorList.Count > 0)
                {
                    IsCancellationRequested(ct);

                    OnExportProgressChanged(new ExportProgressChangedEventArgs("Writing data to " + Path.GetFileNameWithoutExtension(filePath)));
                   
                    var csvList = SensorList.ToCsv(tz);
                    File.WriteAllLines(filePath, csvList);
                }

                OnExportProgressChanged(new ExportProgressChangedEventArgs(null, 100));
            }
            catch (OperationCanceledException ocex)
            {
                OnExportProgressChanged(new ExportProgressChangedEventArgs("Export cancelled!", 100));
                Log.Warning("Export Cancelled!", ocex);
            }
            catch (Exception ex)
            {
                Log.Error("Export Cancelled!", ex);
                throw;
            }

            OnExportFinished(new ExportFinishedEventArgs());
            Log.Information("Export Finished", null);
        }

        /// <summary>
        /// When ct is cancelled, raises ExportFinished and then throws OperationCanceledException;
        /// otherwise it does nothing.
        /// </summary>
        public void IsCancellationRequested(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
            {
                OnExportFinished(new ExportFinishedEventArgs());
                ct.ThrowIfCancellationRequested();
            }
        }

        protected void OnExportStarted(ExportStartedEventArgs e)
        {
            ExportStarted?.Invoke(this, e);
        }

        protected void OnExportFinished(ExportFinishedEventArgs e)
        {
            ExportFinished?.Invoke(this, e);
        }

        protected void OnExportProgressChanged(ExportProgressChangedEventArgs e)
        {
            ExportProgressChanged?.Invoke(this, e);
        }
    }
}
