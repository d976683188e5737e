/*
 * Backs the configuration screen for one custom Modbus sensor. The main constructor loads the
 * model named in the config header from ICustomModbusData and copies its fields into bindable
 * properties through the CustomModbus setter. It keeps the channels in one DynamicData SourceList,
 * which feeds two read-only collections: the raw channels and their ChannelViewModel wrappers.
 * Property changes pass through MainViewModel_PropertyChanged, which sets HasChanges, and
 * HasChanges enables or disables the Update, Save and Quit commands. Save validates the input,
 * writes the screen back into the model with SaveChanges, persists it and clears the change flags.
 * Templates are .cmt XML files that carry a SHA-256 hash, which is checked again when a template
 * is imported.
 */
using DynamicData;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using VeldaDor;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ReactiveUI;

namespace ModbusServiceConfig.CustomModbusSensor.ViewModels
{
    public class MainViewModel : ReactiveObject, IDisposable
    {
        /// <summary>
        /// Static logger resolved once from the logger provider's service container and shared by
        /// every instance.
        /// </summary>
        private static readonly EvteRexLogger.ILog<MainViewModel> Log = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<MainViewModel>>();
        private readonly ICustomModbusData customModbusData;
        private readonly ConfigHeader configHeader;
        /// <summary>
        /// Initial value of ForeColor; nothing else in this class assigns the brush.
        /// </summary>
        private static readonly Brush NormalBrush = Brushes.White;

        /// <summary>
        /// Base colours for the status bar; SetStatus combines each one with alpha 150 before
        /// building the brush.
        /// </summary>
        private static readonly System.Windows.Media.Color NormalBackColor = System.Windows.Media.Colors.MidnightBlue;
        private static readonly System.Windows.Media.Color InfoBackColor = System.Windows.Media.Colors.Orange;
        private static readonly System.Windows.Media.Color ErrorBackColor = System.Windows.Media.Colors.Red;

        #region Bindings

        /// <summary>
        /// Display texts for the interface combo box; both lookup maps and AnalyzeGuiInputErrors
        /// compare against these exact strings.
        /// </summary>
        private const string RtuDescription = "Custom Modbus RTU";
        private const string TcpDescription = "Custom Modbus TCP";
        private const string None = "None";
        
        #endregion

       /// <summary>
       /// Used by the InterfaceTypeString subscription; any string that is not a key here would
       /// throw KeyNotFoundException inside that subscription.
       /// </summary>
       private static readonly Dictionary<string, Fremdsensor.ForeignType> DescriptionToForeignTypeMap = new Dictionary<string, Fremdsensor.ForeignType>()
        {
            {None, Fremdsensor.ForeignType.None},
            {RtuDescription, Fremdsensor.ForeignType.Modbus},
            {TcpDescription, Fremdsensor.ForeignType.ModbusTCP},
        };

        /// <summary>
        /// Reverse of DescriptionToForeignTypeMap; the InterfaceType subscription indexes it
        /// directly, so every ForeignType the model can carry needs an entry.
        /// </summary>
        private static readonly Dictionary<Fremdsensor.ForeignType, string> ForeignTypeToDescriptionMap =
            new Dictionary<Fremdsensor.ForeignType, string>
            {
                {Fremdsensor.ForeignType.None, None},
                {Fremdsensor.ForeignType.Modbus, RtuDescription},
                {Fremdsensor.ForeignType.ModbusTCP, TcpDescription }
            };

         /// <summary>
         /// Display labels for the byte orders; DataOrderDescription reads this map in reverse by
         /// scanning its values.
         /// </summary>
         private static readonly Dictionary<string, DataOrder> DescriptionToDataOrderMap = new Dictionary<string, DataOrder>()
        {
            {"None", DataOrder.none},
            {"Big Endian (ABCD)", DataOrder.ABCD},
            {"Big Endian Swap (BADC)", DataOrder.BADC},
            {"Little Endian (DCBA)", DataOrder.DCBA},
            {"Little Endian Swap (CDAB)", DataOrder.CDAB}
        };

        /// <summary>
        /// The order matters here. The selection lists come first, then the CustomModbus setter
        /// copies the model into the properties, and then UpdateWithConfigHeader overrides fields
        /// for a new sensor. All of this runs before the change handler is attached, so it does not
        /// mark the screen as dirty.
        /// </summary>
        public MainViewModel(ConfigHeader configurationHeader, ICustomModbusData dataSource)
        {
            configHeader = configurationHeader;
            customModbusData = dataSource;
            InitializeFromDataSource();
            CustomModbus = customModbusData.GetCustomModbusFromName(configHeader.SensorName);
            UpdateWithConfigHeader();

            // Connect first emits the channels already added by the CustomModbus setter, so
            // Channels starts filled; the 25 is the reset threshold, and a change set larger than
            // that is published as a single reset.
            ChannelSource.Connect()
                .Bind(out _channels, 25)
                .Subscribe();

            // Each channel gets its own ChannelViewModel wrapper; removing a channel from
            // ChannelSource removes its wrapper, and Clear plus AddRange in the CustomModbus
            // setter builds new wrappers.
            ChannelSource.Connect().Transform(ch => new ChannelViewModel(ch)).Bind(out _viewChannels, 25).Subscribe();

            #region "Commands"
            
            RefreshTemplatesCommand = ReactiveCommand.Create(RefreshTemplates);

            LoadTemplateCommand = ReactiveCommand.Create(LoadTemplate);

            SaveTemplateCommand = ReactiveCommand.Create(SaveTemplate);

            AddChannelCommand = ReactiveCommand.Create(AddChannel);

            // Yields true only while a channel whose Name is not empty is selected;
            // RemoveChannelCommand is enabled only then.
            var noChannelSelected = this.WhenAnyValue(vm => vm.SelectedChannel)
                .Select(dataChannel => SelectedChannel != null && !string.IsNullOrEmpty(SelectedChannel.Name));

            RemoveChannelCommand = ReactiveCommand.Create(() => DeleteChannel(), noChannelSelected);

            // HasChanges gates three commands: Update only runs on a clean screen, while Save and
            // Quit only run while edits are pending.
            var hasChangesWatcher = this.WhenAnyValue(vm => vm.HasChanges);
            var noChangesMade = hasChangesWatcher.Select(x => !x);

            UpdateCommand = ReactiveCommand.Create(UpdateCustomModbus, noChangesMade);

            SaveCommand = ReactiveCommand.Create(SaveCustomModbus, hasChangesWatcher);

            QuitCommand = ReactiveCommand.Create(QuitConfig, hasChangesWatcher);
            
            #endregion 


            // Status messages raised by the data source appear in the same status bar through
            // SetStatus.
            dataSource.StatusUpdated += DataSource_StatusUpdated;

            PropertyChanged += MainViewModel_PropertyChanged;

            // IsModbusRtu and IsModbusTcp follow InterfaceType and raise their own change
            // notifications, so the view can switch between the RTU and TCP fields.
            _isModbusRtu = this.WhenAnyValue(vm => vm.InterfaceType)
                .Select(x => x == Fremdsensor.ForeignType.Modbus)
                .ToProperty(this, x => x.IsModbusRtu);

            _isModbusTcp = this.WhenAnyValue(vm => vm.InterfaceType)
                .Select(x => x == Fremdsensor.ForeignType.ModbusTCP)
                .ToProperty(this, x => x.IsModbusTcp);

            SetStatus("Loading Complete", StatusLevel.Normal);

            // The string and the enum are kept in sync both ways. Subscribing enum-to-string first
            // matters: WhenAnyValue fires at once, so InterfaceTypeString holds a valid key before
            // the reverse subscription reads it. In the other order, the initial empty string
            // would throw.
            this.WhenAnyValue(vm => vm.InterfaceType)
                .Subscribe(o => InterfaceTypeString = ForeignTypeToDescriptionMap[o]);

            this.WhenAnyValue(vm => vm.InterfaceTypeString)
                .Subscribe(s => InterfaceType = DescriptionToForeignTypeMap[s]);

             // Same two-way pattern for the byte order; this subscription fills DataOrderString
             // from DataOrder before the reverse lookup below first runs.
             this.WhenAnyValue(vm => vm.DataOrder)
                .Subscribe(o => DataOrderString = DataOrderDescription(o));

            this.WhenAnyValue(vm => vm.DataOrderString)
                .Subscribe(s => DataOrder = DescriptionToDataOrderMap[s]);
        

              // The subscriptions above change InterfaceTypeString and DataOrderString from empty
              // to a description, and the default branch of the change handler then sets
              // HasChanges, so it is cleared once setup is done.
              HasChanges = false;

            // Watches the nested SelectedChannel.HasChanges, including its initial value; the
            // Sender is this view model, so the current selection is passed on.
            this.WhenPropertyChanged(x => x.SelectedChannel.HasChanges, true).Subscribe(x =>
            {
                ChannelHasChanges(x.Sender.SelectedChannel);
            });


            // Fills ComLineDictionary later through the dispatcher, which then preselects the
            // model's line.
            LoadComLines();
        }

        /// <summary>
        /// Parameterless constructor; it creates no commands, helpers or data source, so only the
        /// fields with initializers hold values.
        /// </summary>
        public MainViewModel()
        {

        }
 
        private Brush _foreColor = NormalBrush;

        /// <summary>
        /// Defaults that the main constructor replaces with the data source's fermenter list.
        /// </summary>
        private IEnumerable<string> availableFermenters = new List<string>()
            { "Fermenter01", "Fermenter02", "Fermenter03", "Fermenter04", "Fermenter05", "Fermenter06" };

        private string _name;

        private byte _modbusId;

        private bool _hasChanges;

        /// <summary>
        /// Copied from the config header in UpdateWithConfigHeader.
        /// </summary>
        private bool isEditing;

        private SolidColorBrush _statusBackBrush;
        private string _statusDisplay;
        private string _fermenter;

        private Sensortype _sensorType;

        private string _sensorTypeString;

        private readonly ObservableAsPropertyHelper<bool> _isModbusRtu;
        private readonly ObservableAsPropertyHelper<bool> _isModbusTcp;

        private string _interfaceTypeString = string.Empty;
        /// <summary>
        /// Starts as Modbus so the first enum-to-string mapping finds a description.
        /// </summary>
        private Fremdsensor.ForeignType _interfaceType = Fremdsensor.ForeignType.Modbus;

        private string _dataOrderString = string.Empty;
        private DataOrder _dataOrder;

        /// <summary>
        /// Defaults that InitializeFromDataSource replaces with the data source's port list.
        /// </summary>
        private IEnumerable<string> availableComPorts = new List<string>() { "COM1", "COM3", "COM6" };
        private string _comPort;

        #region Properties
        
        public string Name
        {
            get => _name;

            set => this.RaiseAndSetIfChanged(ref _name, value);
        }

        public byte ModbusID
        {
            get => _modbusId;

            set => this.RaiseAndSetIfChanged(ref _modbusId, value);
        }

        public bool HasChanges
        {
            get => _hasChanges;

            set => this.RaiseAndSetIfChanged(ref _hasChanges, value);
        }

        // ReSharper disable once InconsistentNaming
        public Brush ForeColor
        {
            get => _foreColor;

            set => this.RaiseAndSetIfChanged(ref _foreColor, value);
        }

        public SolidColorBrush StatusBackBrush
        {
            get => _statusBackBrush;

            set => this.RaiseAndSetIfChanged(ref _statusBackBrush, value);
        }

        public string StatusDisplay
        {
            get => _statusDisplay;

            set => this.RaiseAndSetIfChanged(ref _statusDisplay, value);
        }

        public IEnumerable<string> AvailableFermenter
        {
            get => availableFermenters; 
            set => this.RaiseAndSetIfChanged(ref availableFermenters, value);
        }

        public string Fermenter
        {
            get => _fermenter;

            set => this.RaiseAndSetIfChanged(ref _fermenter, value);
        }

        public static IEnumerable<string> SensorTypes => Enum.GetNames(typeof(Sensortype));

        /// <summary>
        /// Keeps SensorTypeString in step. The inequality check ends the mutual recursion: setting
        /// X sets the string to "X", which parses back to X, and RaiseAndSetIfChanged then sees no
        /// change.
        /// </summary>
        public Sensortype SensorType
        {
            get => _sensorType;
            set
            {
                this.RaiseAndSetIfChanged(ref _sensorType, value);

                if (SensorTypeString != value.ToString())
                {
                    SensorTypeString = value.ToString();
                }
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here; it throws ArgumentNullException for null and
        /// ArgumentException for a name that Sensortype does not define.
        /// </summary>
        public string SensorTypeString
        {
            get => _sensorTypeString;
            set
            {
                this.RaiseAndSetIfChanged(ref _sensorTypeString, value);
                SensorType = (Sensortype)Enum.Parse(typeof(Sensortype), value);
            }
        }

        public static IEnumerable<string> InterfaceTypes => DescriptionToForeignTypeMap.Keys.AsEnumerable();

        public string InterfaceTypeString
        {
            get => _interfaceTypeString;
            set => this.RaiseAndSetIfChanged(ref _interfaceTypeString, value);
        }

        /// <summary>
        /// Private because the view binds InterfaceTypeString; its change notification is still
        /// handled by name in MainViewModel_PropertyChanged.
        /// </summary>
        private Fremdsensor.ForeignType InterfaceType
        {
            get => _interfaceType;
            set => this.RaiseAndSetIfChanged(ref _interfaceType, value);
        }

        public bool IsModbusRtu => _isModbusRtu.Value;

        public bool IsModbusTcp => _isModbusTcp.Value;

        #region DataOrder

        /// <summary>
        /// Linear scan over the label map; for a value with no label it returns the default key,
        /// null.
        /// </summary>
        private static string DataOrderDescription(DataOrder dataorder)
        {
            return DescriptionToDataOrderMap.FirstOrDefault(s => s.Value == dataorder).Key;
        }

        public static IEnumerable<string> DataOrders => DescriptionToDataOrderMap.Keys.AsEnumerable();
        
        public string DataOrderString
        {
            get => _dataOrderString;
            set => this.RaiseAndSetIfChanged(ref _dataOrderString, value);
        }

        public DataOrder DataOrder
        {
            get => _dataOrder;
            set => this.RaiseAndSetIfChanged(ref _dataOrder, value);
        }

        #endregion

        #region COM Port Selection

        public IEnumerable<string> AvailableComPorts
        {
            get => availableComPorts.AsEnumerable();

            set => this.RaiseAndSetIfChanged(ref availableComPorts, value);
        }

        public string ComPort
        {
            get => _comPort;

            set => this.RaiseAndSetIfChanged(ref _comPort, value);
        }

        /// <summary>
        /// The entry with key 0 is the "Create New Line" placeholder; SaveChanges treats any key
        /// not above 0 as a request for a new line, and this includes an unset KeyValuePair.
        /// </summary>
        public KeyValuePair<int, string> SelectedLine
        {
            get => selectedLine;
            set => this.RaiseAndSetIfChanged(ref selectedLine, value);
        }

        #endregion
        
        #region Templates

        public IEnumerable<string> AvailableTemplates
        {
            get => availableTemplates;

            set => this.RaiseAndSetIfChanged(ref availableTemplates, value);
        }

        /// <summary>
        /// Get or Select a template for loading
        /// </summary>
        public string Template
        {
            get => template;

            set => this.RaiseAndSetIfChanged(ref template, value);
        }

        /// <summary>
        /// Get a name to save the current configuration as a template
        /// </summary>
        public string TemplateName
        {
            get => templateName;

            set => this.RaiseAndSetIfChanged(ref templateName, value);
        }

        #endregion
        
        private string templateName;
        /// <summary>
        /// Templates live in a fixed subfolder of the machine-wide common application data folder.
        /// </summary>
        private readonly string templatePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "CustomModbus");
        private KeyValuePair<int, string> selectedLine;
        private IEnumerable<string> availableTemplates;
        private string template;
        private SortedDictionary<int, string> comLineDictionary;

        /// <summary>
        /// After a new dictionary is assigned, this selects the entry whose key equals the model's
        /// ComLineNumber. For example, ComLineNumber 3 and keys {0,2,3} select key 3. With no
        /// match, SelectedLine keeps its previous value.
        /// </summary>
        public SortedDictionary<int, string> ComLineDictionary
        {
            get => comLineDictionary;
            private set
            {
                this.RaiseAndSetIfChanged(ref comLineDictionary, value);

                if (value.Any(x => x.Key == CustomModbus.ComLineNumber))
                {
                    SelectedLine = value.FirstOrDefault(x => x.Key == CustomModbus.ComLineNumber);
                }
            }
        }

        private readonly ReadOnlyObservableCollection<VeldaDor.CustomModbusChannel> _channels;
        /// <summary>
        /// Static, so the sensor list set by InitializeFromDataSource is shared by all instances.
        /// </summary>
        public static IEnumerable<string> SensorsList { get; set; }
        public ReadOnlyObservableCollection<VeldaDor.CustomModbusChannel> Channels => _channels;

        /// <summary>
        /// The only editable channel store; Channels and ViewChannels are read-only projections of
        /// it.
        /// </summary>
        private readonly SourceList<CustomModbusChannel> ChannelSource = new SourceList<CustomModbusChannel>();
        private readonly ReadOnlyObservableCollection<ChannelViewModel> _viewChannels;

        private ChannelViewModel _selectedChannel;
        private ChannelExtraViewModel _channelProperties;
        private CustomModbus _customModbus;

        public ReadOnlyObservableCollection<ChannelViewModel> ViewChannels => _viewChannels;

        /// <summary>
        /// ChannelProperties is rebuilt before SelectedChannel raises its change, so the change
        /// handler already sees the matching pair. Selecting the same channel again keeps the
        /// existing ChannelProperties, and null clears them.
        /// </summary>
        public ChannelViewModel SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                if (value != null && value != _selectedChannel)
                {
                    ChannelProperties = new ChannelExtraViewModel(value, customModbusData) { ActiveMainViewModel = this };
                }
                else if (value == null)
                {
                    ChannelProperties = null;
                }

                this.RaiseAndSetIfChanged(ref _selectedChannel, value);
                Log.Verbose("Select Channel: " + value?.Name);
            }
        }

        public ChannelExtraViewModel ChannelProperties
        {
            get => _channelProperties;
            set => this.RaiseAndSetIfChanged(ref _channelProperties, value);
        }
        #endregion

        /// <summary>
        /// the current active CustomModbus instance 
        /// </summary>
        public CustomModbus CustomModbus
        {
            // Null is replaced by a new default model. The copied fields raise change events,
            // which mark the screen dirty once the handler is attached. A negative ComLineNumber
            // becomes 0 so the line lookup lands on the "Create New Line" entry. The channel list
            // is swapped wholesale.
            get => _customModbus;
            set
            {
                _customModbus = value ?? new CustomModbus();

                SensorType = _customModbus.SensorType;
                Name = _customModbus.Name;
                InterfaceType = _customModbus.InterfaceType;
                Fermenter = _customModbus.Fermenter;
                ModbusID = _customModbus.ModbusID;

                if (_customModbus.ComLineNumber < 0) 
                {
                    _customModbus.ComLineNumber = 0;
                }
                
                DataOrder = _customModbus.DataOrder;

                ChannelSource.Clear();
                ChannelSource.AddRange(_customModbus.Channel);
            }
        }

        public ICommand RefreshTemplatesCommand { get; }
        public ICommand LoadTemplateCommand { get; }

        public ICommand SaveTemplateCommand { get; }

        public ICommand AddChannelCommand { get; }

        public ICommand RemoveChannelCommand { get; }

        public ICommand UpdateCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand QuitCommand { get; }


        /// <summary>
        /// Raised by Close with no arguments.
        /// </summary>
        public event Action RequestClose;


        #region MainViewModelMethods

        /// <summary>
        /// Runs before the model is loaded, so the selection lists exist when the model's values
        /// are copied in.
        /// </summary>
        private void InitializeFromDataSource()
        {
            AvailableFermenter = customModbusData.GetFermenterList();
            AvailableComPorts = customModbusData.GetAvailableComPorts();
            SensorsList = customModbusData.GetSensorsList();
        }

        /// <summary>
        /// Update with Configuration Header from <see cref="configHeader"/>
        /// </summary>
        private void UpdateWithConfigHeader()
        {
            try
            {
                isEditing = configHeader.IsEditing;

                if (!isEditing)
                {
                    if (!string.IsNullOrWhiteSpace(configHeader.SensorName))
                    {
                        Name = configHeader.SensorName;
                    }

                    if (!string.IsNullOrWhiteSpace(configHeader.Fermenter))
                    {
                        Fermenter = configHeader.Fermenter;
                    }

                    if (!string.IsNullOrWhiteSpace(configHeader.Function))
                    {
                        SensorTypeString = configHeader.Function;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        /// <summary>
        /// Only ever sets HasChanges; clearing it is left to Save.
        /// </summary>
        private void ChannelHasChanges(ChannelViewModel channel)
        {
            if (channel != null && channel.HasChanges)
            {
                // ReSharper disable once ExplicitCallerInfoArgument
                Log.Debug($"Extra has Changes! {channel?.Name} >{channel.HasChanges}");
                HasChanges = true;
            }
        }

        /// <summary>
        /// Load existing ComLines to config or create new
        /// </summary>
        private void LoadComLines()
        {
            try
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    var selectNewLine = new ComLine(0) { Name = "Create New Line" };

                    var comLines = customModbusData.GetAvailableComLines().Prepend(selectNewLine);

                    var comLineDictionary = comLines.ToDictionary(x => x.LineNumber, x =>
                        $"{x.LineNumber}: {x.Name}");

                    ComLineDictionary = new SortedDictionary<int, string>(comLineDictionary);
                }));
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        /// <summary>
        /// Add Channel to MainViewModel
        /// </summary>
        private void AddChannel()
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Log.Debug($" Call: AddChannel");

            // The name comes from the current count, with no uniqueness check. For example, with
            // Channel1 and Channel2, removing Channel1 and adding again produces a second
            // "Channel2".
            var channel = new CustomModbusChannel() { Name = "Channel" + (ChannelSource.Count + 1).ToString() };
            ChannelSource.Add(channel);
        }

        /// <summary>
        /// Delete Channel from MainViewModel
        /// </summary>
        private void DeleteChannel()
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Log.Debug($" Call: Delete Channel");

            // Removing the model item also removes its wrapper through the Transform; clearing the
            // selection then drops ChannelProperties.
            if (SelectedChannel != null)
            {
                ChannelSource.Remove(SelectedChannel.ModbusChannel);
                SelectedChannel = null;
            }
        }

        /// <summary>
        /// Reacts on property Changes and sets <see cref="HasChanges"/> accordingly.
        /// </summary>
        /// <remarks>
        /// Changes on <see cref="ChannelHasChanges"/>  are raised via
        /// the MainViewModel Notifcation Event of the <see cref="SelectedChannel"/> Property.   
        /// </remarks>
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only the selection cases look at channel state, and they only ever set
                // HasChanges to true.
                switch (e.PropertyName)
                {
                    case nameof(SelectedChannel):
                    case nameof(ChannelProperties):
                        if (ChannelProperties?.ChannelViewModel?.HasChanges == true || SelectedChannel?.HasChanges == true)
                        {
                            Log.Debug($"Changed __ {e.PropertyName}");
                            // Added -> ChannelViewModelChanges have to taken into Desicion!
                            HasChanges = true;
                        }
                        break;

                    // A change to any of these connection settings also blocks channel writes
                    // until the next successful Save turns them back on.
                    case nameof(DataOrder):
                    case nameof(ComPort):
                    case nameof(InterfaceType):
                    case nameof(ModbusID):
                        HasChanges = true;
                        SetAllChannelWriteAvailable(false);
                        break;

                    // Display-only and list properties do not count as edits, so refreshing a list
                    // or status does not enable Save.
                    case nameof(HasChanges)
                        : // Skip HasChanges to prevent setting this property infinitely to true 
                    case nameof(ForeColor):
                    case nameof(StatusDisplay):
                    case nameof(StatusBackBrush):
                    case nameof(AvailableComPorts):
                    case nameof(AvailableFermenter):
                    case nameof(AvailableTemplates):
                    case nameof(Template):
                    case nameof(TemplateName):
                    case nameof(SelectedLine):
                    case nameof(ComLineDictionary):
                        break;

                    // Everything else, including Name, Fermenter, SensorTypeString,
                    // InterfaceTypeString and DataOrderString, counts as an edit.
                    default:
                        Log.Debug($"Changed {e.PropertyName}");
                        HasChanges = true;
                        break;
                }
            }
            catch (Exception exception)
            {
                Log.Warning("Unexpected Exception", exception);
                throw;
            }
        }

        private void DataSource_StatusUpdated(object sender, StatusUpdateEventArgs e)
        {
            SetStatus(e.Message, e.Level);
        }

        /// <summary>
        /// Change the Background color of the status-bar according to <see cref="StatusLevel"/>
        /// </summary>
        /// <param name="newStatus">New message to be displayed</param>
        /// <param name="status">Status-Level</param>
        public void SetStatus(string newStatus, StatusLevel status)
        {
            StatusDisplay = newStatus;

            // A level not listed in the switch keeps the normal colour.
            var color = NormalBackColor;

            switch (status)
            {
                case StatusLevel.Normal:
                    color = NormalBackColor;
                    break;
                case StatusLevel.Info:
                    color = InfoBackColor;
                    break;
                case StatusLevel.Error:
                    color = ErrorBackColor;
                    break;
            }
            // Alpha 150 of 255 makes the status bar partly transparent; a new brush is built on
            // each call.
            var mediaColor = System.Windows.Media.Color.FromArgb(150, color.R, color.G, color.B);
            StatusBackBrush = new SolidColorBrush(mediaColor);
        }

        /// <summary>
        /// Read from Modbus-Device and update in GUI
        /// </summary>
        private void UpdateCustomModbus()
        {
            // Reads the live values into the model. The first time UpdateAllChannels is false, it
            // is set and persisted through Save, which can stop at an input error. Each channel
            // view model is then refreshed from the model.
            customModbusData.GetLiveData(CustomModbus);

            if (!CustomModbus.UpdateAllChannels)
            {
                CustomModbus.UpdateAllChannels = true;
                this.Save();
            }

            foreach (var channelViewModel in ViewChannels)
                channelViewModel.UpdateChannelValues();
        }

        /// <summary>
        /// Save current CustomModbus to *.cmm
        /// </summary>
        private void SaveCustomModbus()
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Log.Debug($" Call: Save and Update");
            // The model is stored and then reloaded by its saved name, so the screen shows what was
            // actually persisted before the live read. Save leaves HasChanges set when it stopped
            // at an input error; the edits then stay on screen.
            CustomModbus.UpdateAllChannels = true;
            this.Save();
            if (HasChanges) return;
            CustomModbus = customModbusData.GetCustomModbusFromName(CustomModbus.Name);
            UpdateCustomModbus();
        }

        private void QuitConfig()
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Log.Debug($" Call: Save and Quit Config");

            // The flag is stored as false before closing. The window closes even if Save stopped
            // at an input error.
            CustomModbus.UpdateAllChannels = false;
            this.Save();

            CloseFunction();
        }

        /// <summary>
        /// The order is: validate, persist, re-enable channel writes, report, reset the channel
        /// flags, and clear HasChanges last, so the screen is clean only after everything is
        /// stored. An input error returns early and leaves all flags as they were.
        /// </summary>
        private void Save()
        {
            try
            {
                if (this.AnalyzeGuiInputErrors()) return;

                UpdateCustomSensor();

                SetAllChannelWriteAvailable(true);
                SetStatus("Sensor data stored", StatusLevel.Normal);
                ResetChannelHasChanges();
                HasChanges = false;
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        /// <summary>
        /// Analyze GUI InputErrors 
        /// </summary>
        private bool AnalyzeGuiInputErrors()
        {
            // Analyze Valid Input !
            var errorsFound = false;

            if (string.IsNullOrEmpty(Name))
            {
                SetStatus("The Name field must not be empty", StatusLevel.Error);
                Log.Information("The Name field must not be empty");
                return true;
            }

            if (string.IsNullOrEmpty(Fermenter))
            {
                SetStatus("The Fermenter field must not be empty", StatusLevel.Error);
                Log.Information("The Fermenter field must not be empty");
                return true;
            }

            if (InterfaceTypeString == None)
            {
                SetStatus("The InterfaceType field must not be None", StatusLevel.Error);
                Log.Information("The InterfaceType field must not be None");
                return true;
            }

            if (SensorTypeString == Sensortype.undefined.ToString())
            {
                SetStatus("The Function field must not be undefined", StatusLevel.Error);
                Log.Information("The Function field must not be undefined");
                return true;
            }

            if (InterfaceTypeString == RtuDescription)
            {
                if (SelectedLine.Key < 0)
                {
                    SetStatus("The COM Line must not be empty", StatusLevel.Error);
                    Log.Information("The COM Line must not be empty");
                    return true;
                }
            }

            // Check if Sensorname is allready in use 
            if (!configHeader.IsEditing && customModbusData.SensorNameAlreadyExists(Name))
            {
                SetStatus("Sensorname already in use", StatusLevel.Error);
                Log.Information("Sensorname already in use");
                return true;
            }

            return errorsFound;
        }

        /// <summary>
        /// Assigns only where the value differs, so unchanged channels raise no notification.
        /// </summary>
        private void SetAllChannelWriteAvailable(bool writeValueAvailable)
        {
            foreach (var channelViewModel in ViewChannels)
                if (channelViewModel.WriteValueAvailable != writeValueAvailable)
                    channelViewModel.WriteValueAvailable = writeValueAvailable;
        }


        /// <summary>
        /// Writes the screen into the model first, then hands that model to the data source.
        /// </summary>
        private void UpdateCustomSensor()
        {
            SaveChanges();
            customModbusData.SaveData(CustomModbus);
        }

        private void ResetChannelHasChanges()
        {
            foreach (var channelViewModel in ViewChannels)
                channelViewModel.ResetHasChanges();
        }

        public void SaveChanges()
        {
            try
            {
                CustomModbus.CopyPropertiesFrom(this);

                var newLine = SelectedLine.Key;
                
                if (newLine > 0)
                {
                    CustomModbus.ComLineNumber = newLine;
                }
                else
                {
                    var maxLineNumber = customModbusData.AddNewComLine();

                    CustomModbus.ComLineNumber = maxLineNumber;
                    LoadComLines();
                }

                CustomModbus.DataOrder = DataOrder;
                CustomModbus.InterfaceType = InterfaceType;

                CustomModbus.Channel = new List<CustomModbusChannel>();

                foreach (var channel in ViewChannels)
                {
                    channel.Save();
                    CustomModbus.Channel.Add(channel.ModbusChannel);
                }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        /// <summary>
        /// Virtual; raises RequestClose if anything has subscribed.
        /// </summary>
        public virtual void Close()
        {
            RequestClose?.Invoke();
        }

        /// <summary>
        /// Task.Delay(...).Wait() blocks the calling thread for the whole delay, 2000 ms by
        /// default, before Close runs.
        /// </summary>
        private void CloseFunction(int delay = 2000)
        {
            Task.Delay(delay).Wait();
            Close();
        }

        /// <summary>
        /// Save the Template to file Path
        /// </summary>
        private void SaveTemplate()
        {
            var fileName = TemplateName;

            if (string.IsNullOrEmpty(fileName))
            {
                SetStatus("No template name entered", StatusLevel.Error);
                Log.Information("No template name entered");
                return;
            }

            // CheckFileName turns fileName into the full path, with the .cmt extension added.
            if (!CheckFileName(templatePath, ref fileName, ".cmt"))
                return;

            // The template is built from the current screen; SaveChanges can also register a new
            // COM line as a side effect when no existing line is selected.
            SaveChanges();
            try
            {
                // The hash covers the XML produced with HashValue holding the hash of a fixed
                // string. That text is hashed, the result is stored in HashValue, and the object
                // is serialized again. ImportTemplate rebuilds the same first form to compare the
                // two hashes.
                var serObj = new CustomModbusTemplate(CustomModbus);
                var hashOrigin = GetSha256("<template-hash-salt>");
                serObj.HashValue = hashOrigin;
                serObj.TemplateName = Path.GetFileNameWithoutExtension(fileName);
                var toSerialize = XmlSerialize(serObj);
                var hash = GetSha256(toSerialize);
                serObj.HashValue = hash;
                toSerialize = XmlSerialize(serObj);

                File.WriteAllText(fileName, toSerialize);
                SetStatus("The template was saved successfully", StatusLevel.Normal);
                Log.Information("The template was saved successfully");
            }

            catch (Exception e)
            {
                SetStatus("The template could not be saved", StatusLevel.Error);
                Log.Warning("The template could not be saved", e);
            }
        }

        /// <summary>
        /// Checks out if filename is valid
        /// </summary>
        /// <param name="path">Full Path to folder</param>
        /// <param name="fileName">FileName to check</param>
        /// <param name="extension">Should be *.cmt</param>
        private bool CheckFileName(string path, ref string fileName, string extension = "")
        {
            // For example, "Pump" becomes "Pump.cmt" and is then combined with the folder path. A
            // name that already contains ".cmt" anywhere, such as "a.cmt.bak", gets no extension
            // added. An existing file is refused, so templates are never overwritten.
            var result = true;

            if (fileName == string.Empty)
            {
                SetStatus("Please enter a template name", StatusLevel.Error);
                Log.Information("Please enter a template name (filename empty)");

                return false;
            }

            if (fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                SetStatus("The filename contains invalid characters", StatusLevel.Error);
                Log.Information("The filename contains invalid characters");
                return false;
            }

            if (extension != string.Empty && !fileName.Contains(extension))
            {
                fileName += extension;
            }

            fileName = Path.Combine(path, fileName);

            if (File.Exists(fileName))
            {
                SetStatus("The file name already exists", StatusLevel.Error);
                Log.Information("The file name already exists");
                return false;
            }

            return result;
        }

        /// <summary>
        /// Load the Template from file Path 
        /// </summary>
        public void LoadTemplate()
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            Log.Debug($" Call: Load Template");
            ImportTemplate();
        }

        /// <summary>
        /// Update AvailableTemplates
        /// </summary>
        public void RefreshTemplates()
        {
            try
            {
                // CreateDirectory does nothing if the folder exists; only .cmt files directly in
                // the folder are listed.
                Directory.CreateDirectory(templatePath);
                var files = Directory.GetFiles(templatePath, "*.cmt", SearchOption.TopDirectoryOnly);
                if (!Directory.Exists(templatePath))
                {
                    SetStatus("No templates are available, yet", StatusLevel.Info);
                    Log.Information("No templates are available, yet");
                    return;
                }

                var fileCount = files.Length;
                if (fileCount > 0)
                {
                    for (var i = 0; i < fileCount; i++)
                    {
                        // Bare file names are kept because ImportTemplate combines the selection
                        // with templatePath again.
                        files[i] = Path.GetFileName(files[i]);
                    }

                    AvailableTemplates = files;
                    SetStatus("Please select a template", StatusLevel.Info);
                    Log.Information("Please select a template");
                }
                else
                {
                    // AvailableTemplates keeps its previous list when no files are found.
                    SetStatus("No templates are available yet", StatusLevel.Info);
                    Log.Information("No templates are available yet");
                }
            }
            catch (Exception e)
            {
                SetStatus(e.Message, StatusLevel.Error);
                Log.Warning(e.Message);
            }
        }

        #region Serialize
        /// <summary>
        /// The hash depends on this exact text, so any change to how CustomModbusTemplate
        /// serializes changes every template's hash.
        /// </summary>
        private static string XmlSerialize<T>(T serObject)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));
            string serializedString;

            using (var stringWriter = new System.IO.StringWriter())
            {
                xmlSerializer.Serialize(stringWriter, serObject);
                serializedString = stringWriter.ToString();
            }

            return serializedString;
        }

        private static T XmlDeserialize<T>(string filePath) where T : class
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

            using (var reader = new StreamReader(filePath))
            {
                return (T)xmlSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// UTF-8 bytes are hashed and printed as uppercase hex with two characters per byte, giving
        /// 64 characters; the comparison in ImportTemplate is case-sensitive and relies on this
        /// format.
        /// </summary>
        private static string GetSha256(string hashString)
        {
            var stringBuilder = new System.Text.StringBuilder();
            using (var hash = new SHA256Managed())
            {
                var result = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(hashString));

                foreach (var b in result)
                {
                    stringBuilder.Append(b.ToString("X2"));
                }
            }

            return stringBuilder.ToString();
        }
        #endregion

        /// <summary>
        /// The first status line is overwritten by every later outcome. The screen's name and
        /// fermenter replace the template's values unless they are empty strings. A template whose
        /// hash does not match is still applied; only the status differs. HasChanges is then forced
        /// true so the loaded setup can be saved.
        /// </summary>
        private void ImportTemplate()
        {
            SetStatus($"Selection = {Template}", StatusLevel.Normal);

            if (string.IsNullOrEmpty(Template))
            {
                SetStatus("No Template selected", StatusLevel.Info);
                Log.Information("No Template selected");
                return;
            }

            var path = Path.Combine(templatePath, Template);

            // Keep Sensorname and Fermenter independent from the serialization file
            var sensorName = Name;
            var fermenterName = Fermenter;

            try
            {
                var serObj = XmlDeserialize<CustomModbusTemplate>(path);
                var hashExtracted = serObj.HashValue;

                serObj.HashValue = GetSha256("<template-hash-salt>");
                var hash = GetSha256(XmlSerialize<CustomModbusTemplate>(serObj));

                // The stored hash is compared with one recomputed the same way SaveTemplate built
                // it, so any edit to the file's content gives a mismatch.
                var isManipulated = !hashExtracted.Equals(hash);

                if (sensorName != string.Empty)
                {
                    serObj.CustomModbusConf.Name = sensorName;
                }

                if (fermenterName != string.Empty)
                {
                    serObj.CustomModbusConf.Fermenter = fermenterName;
                }

                // Assigning through the setter reloads every field and replaces all channels with
                // those from the template.
                CustomModbus = new CustomModbus(serObj.CustomModbusConf);

                if (isManipulated)
                {
                    SetStatus("The template has modifications, trying to load", StatusLevel.Error);
                    Log.Information("The template has been modified, trying to load");
                }
                else
                {
                    SetStatus("The template was loaded successfully.", StatusLevel.Normal);
                    Log.Information("The template was loaded successfully.");
                }

                HasChanges = true;
            }
            catch (Exception e)
            {
                SetStatus("The template could not be loaded.", StatusLevel.Error);
                Log.Warning("The template could not be loaded.", e);
            }
        }

        #region Dispose

        /// <summary>
        /// Makes a second Dispose call a no-op.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// manuelle dispose method. see https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose for more info.
        /// </summary>
        /// <param name="disposing">true if called from Dispose() otherwise false</param>
        protected virtual void Dispose(bool disposing)
        {
            // Releases the channel list, the model and both property helpers; the class has no
            // finalizer, so this method receives true only through Dispose().
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.ChannelSource?.Dispose();
                    _customModbus?.Dispose();
                    _isModbusRtu?.Dispose();
                    _isModbusTcp?.Dispose();
                  }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
        #endregion
    }
}
