/*
 * Gives a custom Modbus sensor editor its data, as an ICustomModbusData implementation. Editing
 * reads go through LocalVariables, which Globalvars.Clone fills from the passed object, while live
 * readings and com lines come from GlobalVariables, the passed object itself.
 * GetCustomModbusFromName sets SensorIndex, and GetLiveData and SaveData then use that slot, so
 * the lookup has to come first. Saving writes the slot through a NewPipe that shares the usedPipe
 * handle, then sends a separate update. Outcomes reach the UI through StatusUpdated and are also
 * logged.
 */
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Reactive;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ModbusServiceConfig.CustomModbusSensor
{
    public class CustomModbusFromGlobal: ICustomModbusData, IDisposable
    {
        public event EventHandler<StatusUpdateEventArgs> StatusUpdated;

        /// <summary>
        /// Starts as a new Globalvars, so it is never null. The two-argument constructor passes it
        /// by ref to Clone.
        /// </summary>
        private Globalvars LocalVariables = new Globalvars();
        /// <summary>
        /// Sets how many fermenter names GetFermenterList builds.
        /// </summary>
        private int FermenterCount => LocalVariables.gKeyState.iFermenter;
        /// <summary>
        /// Stays null after the parameterless constructor, so GetLiveData, GetAvailableComLines and
        /// AddNewComLine need the two-argument constructor.
        /// </summary>
        private Globalvars GlobalVariables { get; set; }

        private CustomModbus LiveCustomModbus { get; set; }

        /// <summary>
        /// The slot in gCustomModbus for the current sensor, where a negative value means no slot.
        /// Being a plain int, it is 0 until GetCustomModbusFromName assigns it.
        /// </summary>
        private int SensorIndex { get; set; }
        /// <summary>
        /// Passed by ref into every NewPipe so they can share one pipe handle. Dispose releases it.
        /// </summary>
        private NamedPipeClientStream? usedPipe;

        public bool IsEditing { get; set; }

        public CustomModbusFromGlobal(Globalvars globalvars, bool isEditing)
        {
            Globalvars.Clone(globalvars, ref LocalVariables);
            GlobalVariables = globalvars;
            IsEditing = isEditing;
        }

        public CustomModbusFromGlobal(){}

        public CustomModbus GetCustomModbusFromName(string sensorName)
        {
            // For an unknown name the index is negative, so a blank sensor is returned and
            // SaveData later looks for a free slot.
            SensorIndex = CustomModbus.SearchCustomModbus(LocalVariables.gCustomModbus, LocalVariables.NO_OF_CUSTOMSENSOREN, sensorName);
            if(SensorIndex >= 0)
                return LocalVariables.gCustomModbus[SensorIndex];
            else
                return CreateBlankCustomModbus();
        }

        /// <summary>
        /// Copies ModbusResultValue and Sensorstate from the live sensor in GlobalVariables into
        /// the edited channels, matched by name. Channels with no match are left alone, and nothing
        /// happens while SensorIndex is negative.
        /// </summary>
        public void GetLiveData(CustomModbus customModbus)
        {
            try
            {
                if (SensorIndex >= 0)
                {
                    LiveCustomModbus = GlobalVariables.gCustomModbus[SensorIndex];

                    foreach (var item in LiveCustomModbus.Channel)
                    {
                        // When names repeat, only the first matching edited channel is updated.
                        var channelToUpdate = customModbus.Channel.FirstOrDefault(s => s.Name == item.Name);
                        if (channelToUpdate != null)
                        {
                            channelToUpdate.ModbusResultValue = item.ModbusResultValue;
                            channelToUpdate.Sensorstate = item.Sensorstate;

                            Log.Verbose($"Read Sensor {item.Name}: {item.ModbusResultValue} -> {item.ResultValue} ");

                        }
                    }

                    customModbus.UpdateAllChannels = LiveCustomModbus.UpdateAllChannels;
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Gives a new sensor one channel, so the editor always has a row to show.
        /// </summary>
        private static CustomModbus CreateBlankCustomModbus()
        {
            var temp = new CustomModbus
            {
                InterfaceType = Fremdsensor.ForeignType.Modbus
            };
            var channel = new CustomModbusChannel
            {
                Name = "Channel01"
            };
            temp.AddChannel(channel);
            return temp;
        }

        public IEnumerable<string> GetAvailableComPorts()
        {
            // Leaves out ports with an empty name and any interface that is not Modbus. A port
            // name that appears on several interfaces is returned once for each of them.
            return LocalVariables.gComInterface.Where(cI => cI.Config.stComPortName != "" && cI.Config.iIntType == InterfaceType.Modbus).Select(cI => cI.Config.stComPortName);

        }

        public IEnumerable<ComLine> GetAvailableComLines()
        {

            // Reads GlobalVariables, so a line that AddNewComLine has just created shows up here.
            return GlobalVariables.ComLines.Where(x => x.InterfaceType == InterfaceType.Modbus);

        }

        public IEnumerable<string> GetFermenterList()
        {
            // With FermenterCount 3 this yields Fermenter01, Fermenter02 and Fermenter03, followed
            // by unused. With 0 only unused is returned, and a negative count makes
            // Enumerable.Range throw.
            var temp = Enumerable.Range(1, FermenterCount)
                .Select(n => $"Fermenter{n:00}")
                    .ToList();
            temp.Add("unused");
            return temp.AsEnumerable();
        }

        public IEnumerable<string> GetSensorsList()
        {
            using var sensorFuctions = new Sensorfunctions(ref LocalVariables);
            return sensorFuctions.ListSensors("");
        }

        public IEnumerable<string> GetElementsOfSelectedSensor(string selectedSensor)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(selectedSensor))
                    return new List<string> { "No Selected Sensor" };

                // Passing a local by ref means that anything Sensorfunctions assigns to it cannot
                // replace the LocalVariables field.
                var cfg = LocalVariables;
                using var sensorFuctions = new Sensorfunctions(ref cfg);
                var channels = sensorFuctions.ListSensorElements(selectedSensor, "");
                if (channels.Length > 0)
                    return channels.AsEnumerable();

                // An empty element array falls through to the two-line placeholder list below.
                UpdateStatus($"No Elements found for {selectedSensor}", StatusLevel.Info);
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }

            return new List<string> { "No Elements found ...", $"...for {selectedSensor}" };
        }

        public bool SensorNameAlreadyExists(string sensorName)
        {
            return Globalvars.CheckName(sensorName, LocalVariables);
        }

        public void SaveData(CustomModbus customModbus)
        {
            UpdateSensorNumber();
            // If no free slot is found, SensorIndex stays negative and the save stops here
            // before anything is written to the pipe.
            if (SensorIndex < 0)
                return;
            // Updates the local slot before the write, because WriteCustomModbus is given
            // LocalVariables together with the index.
            CustomModbus.Clone(customModbus, ref LocalVariables.gCustomModbus[SensorIndex]);

            try
            {
                using var pipe = new NewPipe(ref usedPipe, LocalVariables.TIMEOUT);
                // Turns a false result into an exception, so it takes the same status and log path
                // as a thrown error.
                if (!pipe.WriteCustomModbus(SensorIndex, ref LocalVariables))
                    throw new InvalidOperationException("Write failed.");
            }
            catch (Exception ex)
            {
                UpdateStatus("Error at Saving Configuration", StatusLevel.Error);
                Log.Warning("Error at Saving Configuration", ex);
                return;
            }

            // Runs only when the pipe write above succeeded.
            UpdatePipe();
        }

        private void UpdateSensorNumber()
        {
            // Looks for a free slot only when the index is exactly -1, so any existing slot is
            // overwritten in place.
            if (SensorIndex == -1)
            {
                SensorIndex = CustomModbus.GetFreeCustomModbus(LocalVariables.gCustomModbus, LocalVariables.NO_OF_CUSTOMSENSOREN);

                if (SensorIndex < 0)
                {
                    UpdateStatus("Sensor not Saveable", StatusLevel.Error);
                    Log.Information("Sensor not Saveable");
                }
            }
        }

        private void UpdatePipe()
        {
            try
            {
                // A false result becomes an exception that is caught below. The error is reported
                // as a status and is not rethrown to SaveData.
                if (NewPipe.WriteUpdate())
                {
                    UpdateStatus("Configuration was saved");
                }
                else
                {
                    throw new InvalidOperationException("Write failed.");
                }
            }
            catch (Exception ex)
            {

                Log.Warning("Error writing Configuration", ex);
                UpdateStatus("Error writing Configuration", StatusLevel.Error);
            }
        }

        /// <summary>
        /// Has no catch, so any pipe failure reaches the caller.
        /// </summary>
        public bool SingleWriteCustom(string name, string channelName, string value)
        {
            using var pipe = new NewPipe(ref usedPipe, LocalVariables.TIMEOUT);

            return pipe.WriteSingleCustom(name, channelName, value);
        }

        private void UpdateStatus(string message, StatusLevel level = StatusLevel.Normal)
        {
            var tempEventArgs = new StatusUpdateEventArgs(message, level);
            OnStatusUpdated(tempEventArgs);
        }

        protected virtual void OnStatusUpdated(StatusUpdateEventArgs e)
        {
            // With no subscribers the event is null and nothing happens.
            this.StatusUpdated?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the new line number, or 0 when the user declines or creation throws.
        /// </summary>
        public int AddNewComLine()
        {
            try
            {
                UpdateStatus("Creating new Line");
                IComInterfaceConfigData helper = new ComDataFromGlobalVars(GlobalVariables);
                var newLine = helper.AddNewComLine();
                newLine.InterfaceType = InterfaceType.Modbus;
                // Appends the enum name to whatever name the helper assigned.
                newLine.Name += InterfaceType.Modbus;
                if (MessageBox.Show($"Do you want to create a new Line " +
                                    $"\r\n{newLine.Name} will be created on Yes", "Create new Line?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    helper.SaveData();
                    UpdateStatus("Loading ComLines", StatusLevel.Info);

                    // May stop waiting without finding the line, but the number is returned either
                    // way.
                    UpdateComLines(newLine.LineNumber);
                    return newLine.LineNumber;
                }
            }
            catch (Exception ex)
            {
                Log.Information("No Line Created", ex);
            }

            UpdateStatus("No Line Created", StatusLevel.Info);
            return 0;
        }

        /// <summary>
        /// Blocks the calling thread while it polls GlobalVariables.ComLines for the new line. The
        /// elapsed time is measured before each 500 ms delay, so with no match there are about 21
        /// checks and the wait ends after about 10.5 s, not 10.
        /// </summary>
        private void UpdateComLines(int newLine)
        {
            try
            {
                // Uses UTC so that changes to the local clock do not stretch or shorten the wait.
                var tempStart = DateTime.UtcNow;
                TimeSpan timeSpan;
                do
                {
                    if (GlobalVariables.ComLines.Any(x => x.LineNumber == newLine))
                    {
                        UpdateStatus("New Line has been created");
                        return;
                    }

                    timeSpan = DateTime.UtcNow - tempStart;
                    Task.Delay(500).Wait();

                } while (timeSpan.TotalSeconds < 10);

                Log.Warning("ComLine could not be Found");
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Set after the first call, so further Dispose calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    usedPipe?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resolved once for the type from LogProvider and shared by every instance.
        /// </summary>
        private static ILog<CustomModbusFromGlobal> Log { get; } = LogProvider.GetLogger().GetService<ILog<CustomModbusFromGlobal>>();
        #endregion
    }

    /// <summary>
    /// Carries a status message and its level, and neither can be changed after construction.
    /// </summary>
    public class StatusUpdateEventArgs : EventArgs
    {
        public string Message { get; }
        public StatusLevel Level { get; }

        public StatusUpdateEventArgs(string message, StatusLevel level)
        {
            Message = message;
            Level = level;
        }
    }

}
