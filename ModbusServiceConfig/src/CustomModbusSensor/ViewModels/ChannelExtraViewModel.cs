/*
 * Drives the extra settings panel of one Modbus channel. It covers how the channel's output is
 * produced (the write mode), which sensor element feeds it, the channel's display colour and a
 * one-shot write command. The constructor wires reactive subscriptions that keep WriteMode in step
 * with the ChannelViewModel and with the WriteModeString picked in the UI. The same subscriptions
 * derive the visibility flags from the mode and rebuild the output-source text whenever the mode,
 * sensor or element changes. The Modbus function narrows the offered modes, and WriteChannelValue
 * sends a value or a new Modbus ID through ICustomModbusData.
 */
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using System.Windows.Media;

namespace ModbusServiceConfig.CustomModbusSensor.ViewModels
{
    public class ChannelExtraViewModel : ReactiveObject
    {
        /// <summary>
        /// Resolved once per type from the LogProvider service container and shared by every
        /// instance.
        /// </summary>
        private static ILog<ChannelExtraViewModel> Log { get; } = LogProvider.GetLogger().GetService<ILog<ChannelExtraViewModel>>();
        private readonly ICustomModbusData customModbusData;
        ObservableAsPropertyHelper<string> _name;
        ObservableAsPropertyHelper<bool> _isReadOnly;
        ObservableAsPropertyHelper<bool> _isWriteConstant;
        ObservableAsPropertyHelper<bool> _isWriteSensor;
        ObservableAsPropertyHelper<bool> _isChangeModbusId;
        ObservableAsPropertyHelper<string> _writeButtonText;
        readonly ObservableAsPropertyHelper<bool> _hasWriteCommand;

        private IEnumerable<string> _sensorSource;
        private IEnumerable<string> _elementSource;
        /// <summary>
        /// Starts with every WriteMode name; UpdateWriteModes replaces it as soon as the channel's
        /// ModbusFunction is observed.
        /// </summary>
        private IEnumerable<string> _writeModes = Enum.GetNames(typeof(WriteMode)).AsEnumerable();
        private string _selectedSensor;
        private string _fermenterOfSource;
        private string _selectedElement;
        private string _writeModeString;
        private WriteMode _writeMode;
        private ChannelViewModel _channelViewModel;
        private Color _displayColor;
        private string _outputSource;
        private string _outputSourceSensor;
        private string _outputSourceElement;
        private byte _newModbusId;
        private MainViewModel _superParentModel;
        /// <summary>
        /// The setter reads value.ModbusID, so a null value throws; it also seeds NewModbusId so
        /// the change-ID field starts at the device's current address.
        /// </summary>
        internal MainViewModel ActiveMainViewModel { 
            get => _superParentModel; 
            set { 
                _superParentModel = value;
                NewModbusId = value.ModbusID;
            } 
        }

        public bool HasWriteCommand => _hasWriteCommand.Value;
        public string Name => _name.Value;
        public bool IsReadOnly => _isReadOnly.Value;
        public bool IsWriteConstant => _isWriteConstant.Value;
        public bool IsWriteSensor => _isWriteSensor.Value;
        public bool IsChangeModbusId => _isChangeModbusId.Value;
        public string WriteButtonText => _writeButtonText.Value;

        public IEnumerable<string> SensorSource { get => _sensorSource; set => this.RaiseAndSetIfChanged(ref _sensorSource, value); }
        public IEnumerable<string> ElementSource { get => _elementSource; set => this.RaiseAndSetIfChanged(ref _elementSource, value); }
        public string SelectedSensor { get => _selectedSensor; set => this.RaiseAndSetIfChanged(ref _selectedSensor, value); }
        public string FermenterOfSource { get => _fermenterOfSource; set => this.RaiseAndSetIfChanged(ref _fermenterOfSource, value); }
        public string SelectedElement { get => _selectedElement; set => this.RaiseAndSetIfChanged(ref _selectedElement, value); }

        public IEnumerable<string> WriteModes { get => _writeModes; set => this.RaiseAndSetIfChanged(ref _writeModes, value); }
        public string WriteModeString { get => _writeModeString; set => this.RaiseAndSetIfChanged(ref _writeModeString, value); }
        public WriteMode WriteMode { get => _writeMode; set => this.RaiseAndSetIfChanged(ref _writeMode, value); }
        public ChannelViewModel ChannelViewModel { get => _channelViewModel; set => this.RaiseAndSetIfChanged(ref _channelViewModel, value); }
        public Color DisplayColor 
        { 
            get => _displayColor; 
            set => this.RaiseAndSetIfChanged(ref _displayColor, value); 
        }
        /// <summary>
        /// A value with a dot is split into sensor and element, e.g. "Tank1.Element01" gives
        /// "Tank1" and "Element01"; anything after a second dot is dropped.
        /// </summary>
        private string OutSource
        {
            get => _outputSource;
            set
            {
                this.RaiseAndSetIfChanged(ref _outputSource, value);
                if (value.Contains("."))
                {
                    var outSource = value.Split('.');
                    OutputSourceSensor = outSource[0];
                    OutputSourceElement = outSource[1];
                }
            }
        }
        private string OutputSourceSensor { get => _outputSourceSensor; set => this.RaiseAndSetIfChanged(ref _outputSourceSensor, value); }
        private string OutputSourceElement { get => _outputSourceElement; set => this.RaiseAndSetIfChanged(ref _outputSourceElement, value); }
        public byte NewModbusId { get => _newModbusId; set => this.RaiseAndSetIfChanged(ref _newModbusId, value); }

        private readonly CompositeDisposable Disposables = new CompositeDisposable();
        public ICommand WriteValueCommand { get; }
 
        public ChannelExtraViewModel(ChannelViewModel channelViewModel, ICustomModbusData modbusData)
        {
            try
            {
                // Must be assigned before the subscriptions below, because WhenAnyValue emits the
                // current value at once and the SelectedSensor handler calls customModbusData
                // immediately.
                customModbusData = modbusData;
                ChannelViewModel = channelViewModel;                
                LoadSensorSource();
                // The immediate first emission replaces the placeholder list set in
                // LoadSensorSource with the elements of the restored sensor, or with whatever
                // GetElementsOfSelectedSensor returns for null.
                Disposables.Add(this.WhenAnyValue(vm => vm.SelectedSensor).Subscribe((s) =>
                {
                    ElementSource = customModbusData.GetElementsOfSelectedSensor(s);

                }));
                // These three subscriptions form a loop (channel mode to WriteMode, WriteMode to
                // channel mode and string, string back to WriteMode). RaiseAndSetIfChanged on this
                // object raises only on a real change, so it stops once enum and name agree.
                this.WhenAnyValue(vm => vm.ChannelViewModel.WriteMode).Subscribe((s) =>
                {
                    WriteMode = s;
                });
                this.WhenAnyValue(vm => vm.WriteMode).Subscribe((s) =>
                {
                    ChannelViewModel.WriteMode = s;
                    WriteModeString = Enum.GetName(typeof(WriteMode), s);
                });
                this.WhenAnyValue(vm => vm.WriteModeString).Subscribe((s) =>
                {
                    // Enum.Parse throws for a name that is not a WriteMode member, so only names
                    // from WriteModes should reach this property.
                    if(s != null)
                        WriteMode = (WriteMode)Enum.Parse(typeof(WriteMode), s);
                });
                this._name = this.WhenAnyValue(vm => vm.ChannelViewModel.Name)
                    .ToProperty(this, x => x.Name);
                // SingleWrite also shows the value editor, because both it and Constant write
                // ChannelViewModel.OutValue.
                this._isWriteConstant = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.Constant || _mode == WriteMode.SingleWrite; })
                    .ToProperty(this, x => x.IsWriteConstant);
                this._isWriteSensor = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.Sensor; })
                    .ToProperty(this, x => x.IsWriteSensor);
                this._isChangeModbusId = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.ChangeModbusId; })
                    .ToProperty(this, x => x.IsChangeModbusId);
                // Only SingleWrite and ChangeModbusId perform a write from WriteChannelValue; the
                // other modes have no button.
                this._hasWriteCommand = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.ChangeModbusId || _mode == WriteMode.SingleWrite; })
                    .ToProperty(this, x => x.HasWriteCommand);
                this._isReadOnly = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.ReadOnly; })
                    .ToProperty(this, x => x.IsReadOnly);
                this._writeButtonText = this.WhenAnyValue(vm => vm.WriteMode)
                    .Select((WriteMode _mode) => { return _mode == WriteMode.ChangeModbusId? "Change ModbusId":"Write Value Now"; })
                    .ToProperty(this, x => x.WriteButtonText);
                this.WhenAnyValue(vm => vm.DisplayColor).Subscribe((Color color) =>
                    {
                        UpdateColorInChannel(color);
                    });
                // Fires at once with the current function, so the mode list and a forced mode are
                // applied during construction.
                this.WhenAnyValue(vm => vm.ChannelViewModel.ModbusFunction).Subscribe((ModbusFunction modfun) =>
                {
                    UpdateWriteModes(modfun);
                });
                // The colour subscription first emits the default Color, which converts to
                // "#00000000" and is skipped, so the stored channel colour survives until this
                // line pushes it back through UpdateColorInChannel.
                DisplayColor = (Color)(ColorConverter.ConvertFromString(ChannelViewModel.ModbusChannel.ColorValue));
                this.WhenAnyValue(vm => vm.SelectedElement).Subscribe((s) =>
                {
                    UpdateOutputSource();
                });
                this.WhenAnyValue(vm => vm.SelectedSensor).Subscribe((s) =>
                {
                    UpdateOutputSource();
                });
                this.WhenAnyValue(vm => vm.WriteMode).Subscribe((s) =>
                {
                    UpdateOutputSource();
                });
                // The write command is enabled only while the channel reports WriteValueAvailable.
                var canChangeModbusID = this.WhenAnyValue(vm => vm.ChannelViewModel.WriteValueAvailable);
                UpdateOutputSource();
                WriteValueCommand = ReactiveCommand.Create(WriteChannelValue, canChangeModbusID);
                PropertyChanged += ChannelExtraViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                // Logs and rethrows, so a failed construction still surfaces to the caller.
                throw;
            }
        }

        /// <summary>
        /// Sets up nothing: the helper fields, customModbusData and WriteValueCommand stay null, so
        /// the derived properties cannot be read on such an instance.
        /// </summary>
        public ChannelExtraViewModel()
        {
        }

        private void ChannelExtraViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// For example, ReadInput leaves only ReadOnly, and ReadHolding offers the four writable
        /// modes and turns ReadOnly into SingleWrite. Every other function offers all names and
        /// keeps the current mode.
        /// </summary>
        private void UpdateWriteModes(ModbusFunction modfun)
        {
            try { 
            // Changing WriteMode here feeds back through the constructor's subscriptions into
            // ChannelViewModel, WriteModeString and the output source.
            switch (modfun)
            {
                case ModbusFunction.ReadInput:
                    WriteModes = new List<string>() { $"{WriteMode.ReadOnly}" };
                    WriteMode = WriteMode.ReadOnly;
                    break;
                case ModbusFunction.ReadHolding:
                    WriteModes = new List<string>() { $"{WriteMode.Sensor}", $"{WriteMode.Constant}", $"{WriteMode.SingleWrite}", $"{WriteMode.ChangeModbusId}" };
                    if (WriteMode == WriteMode.ReadOnly) WriteMode = WriteMode.SingleWrite;
                    break;
                default:
                    WriteModes = Enum.GetNames(typeof(WriteMode));
                    break;
            }
    }catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        private void UpdateColorInChannel(Color color)
        {
            // ConvertToString yields the "#AARRGGBB" form that ColorValue stores and that
            // ColorConverter.ConvertFromString reads back in the constructor.
            ColorConverter cconv = new ColorConverter();
            var ccolor = cconv.ConvertToString(color);

            // Fully transparent black is the value of an unset Color and is never written, so the
            // channel cannot be recoloured to it from here.
            if (ccolor != "#00000000")
            {
                ChannelViewModel.ModbusChannel.ColorValue = ccolor;
                ChannelViewModel.ColorValue = ccolor;
            }
        }
    
        /// <summary>
        /// Runs before the subscriptions exist, so the assignments here raise change notifications
        /// without side effects; the SelectedSensor subscription later replaces the two placeholder
        /// element names.
        /// </summary>
        private void LoadSensorSource()
        {
            try { 
            var target = new List<string>() { "Element01", "Element02" };
            SensorSource = MainViewModel.SensorsList;
            ElementSource = target;
            // Restores a stored "sensor.element" source and preselects both parts so the sensor
            // pickers show the saved choice.
            OutSource = ChannelViewModel.OutSource;
            if (!string.IsNullOrEmpty(OutSource) && OutSource.Contains("."))
            {
                var outSource = OutSource.Split('.');
                SelectedSensor = outSource[0];
                SelectedElement = outSource[1];
            }
    }catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }
        /// <summary>
        /// Builds the text shown in ChannelViewModel.OutputSourceDisplay and returns it, e.g.
        /// Constant with OutValue 5 gives "Constant:5" and SingleWrite gives "Single:5".
        /// </summary>
        private string UpdateOutputSource()
        {
            // Cleared first, so only a complete Sensor selection leaves a source on the channel;
            // every other mode or an incomplete selection leaves it empty.
            ChannelViewModel.OutSource = "";
            var outputSource = "Not selected";
            switch (WriteMode)
            {
                case WriteMode.Constant:
                    outputSource = "Constant:" + ChannelViewModel.OutValue.ToString();
                    break;
                case WriteMode.Sensor:
                    outputSource = "Select Sensor!";
                    if (string.IsNullOrWhiteSpace(SelectedSensor))
                        outputSource = "Select Sensor!";
                    else if (string.IsNullOrWhiteSpace(SelectedElement))
                        outputSource = "Select SensorElement!";
                    else
                    {
                        outputSource = SelectedSensor + "." + SelectedElement;
                        // Going through the OutSource setter also refreshes OutputSourceSensor and
                        // OutputSourceElement from the joined string.
                        OutSource = outputSource;
                        ChannelViewModel.OutSource = OutSource;
                    }
                    break;
                case WriteMode.SingleWrite:
                    outputSource = "Single:" + ChannelViewModel.OutValue.ToString();
                    break;
                case WriteMode.ChangeModbusId:
                    outputSource = "Change ModbusId";
                    break;
                case WriteMode.ReadOnly:
                    outputSource = "ReadOnly";
                    break;
                default:
                    break;
            }
            ChannelViewModel.OutputSourceDisplay = outputSource;
            return outputSource;
        }

        private void WriteChannelValue()
        {
            try { 
                string Name = ChannelViewModel.Name;
                string DevName = ChannelViewModel.ModbusChannel.GetParentName();
                string value = ChannelViewModel.OutValue.ToString();
                // Writes only while the channel's RTU state is NONE; any other state returns
                // without logging or writing.
                if(ChannelViewModel.ModbusChannel.ModbusRTUState != WSMBS.Result.NONE)
                {
                    return;
                }

                Log.Debug("Call: Write Value " + Name + " " + DevName + "=> " + value);
                switch (WriteMode)
                {
                    case WriteMode.SingleWrite:
                        // The success result is not checked for a plain write.
                        customModbusData.SingleWriteCustom(DevName, Name, value);
                        break;
                    case WriteMode.ChangeModbusId:
                        // NewModbusId is sent as its decimal text, e.g. 17 as "17", and the main
                        // view model's ModbusID changes only when the write reports success;
                        // ActiveMainViewModel must be set by then.
                        if(customModbusData.SingleWriteCustom(DevName, Name, NewModbusId.ToString()))
                        {
                            ActiveMainViewModel.ModbusID = NewModbusId;
                        }
                        break;
                    // Constant and Sensor modes have no immediate write; the command's button is
                    // hidden for them via HasWriteCommand.
                    case WriteMode.Constant:
                        break;
                    case WriteMode.Sensor:
                        break;
                }
            }catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }
    }
}
