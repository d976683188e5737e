/*
 * Drives a WPF window that edits the COM lines and COM interfaces held by an
 * IComInterfaceConfigData model. Port names from the model go into a SourceList. Lines and
 * interfaces go into SourceCaches keyed by line number and by port name. DynamicData pipelines
 * bind these to the read-only collections the view shows, plus derived lists of ports used by
 * lines and by interfaces. Reactive commands change the model and the caches together, and their
 * enable conditions are computed from the current selection. Initial loading is queued on the
 * dispatcher to run after the constructor. Saving pushes every view model back into the model
 * before the model's SaveData, and a status line shows text on a background coloured by severity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using ModbusServiceConfig.CustomModbusSensor;
using VeldaDor;
using System.Reflection;
using EvteRexLogger;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Drawing.Drawing2D;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusServiceConfig.InterfaceConfig.ViewModels
{
    public class InterfaceConfigViewModel : ReactiveObject
    {

        #region Статические атрибуты и константные строки
        /// <summary>
        /// One logger per type, resolved from the logger provider's service container and shared by
        /// all instances.
        /// </summary>
        private static ILog<InterfaceConfigViewModel> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<InterfaceConfigViewModel>>();
        /// <summary>
        /// Placeholder port name meaning "no port". Lines using it are left out of
        /// PortsUsedByLines, it disables AddComInterfaceCommand, and it is written back to
        /// SelectedComPort after an interface is added.
        /// </summary>
        private const string NoneString = "None";
        private const string SavingText = "Saving";


        private static readonly Brush NormalBrush = Brushes.White;
        /// <summary>
        /// Base status colours; SetStatus keeps only their RGB and applies its own alpha.
        /// </summary>
        private static readonly Color NormalBackColor = Colors.MidnightBlue;
        private static readonly Color InfoBackColor = Colors.Orange;
        private static readonly Color ErrorBackColor = Colors.Red;
        #endregion

        #region Поля

        private Brush _foreColor = NormalBrush;
        
        private readonly ReadOnlyObservableCollection<string> _availableComPorts;
        private readonly ReadOnlyObservableCollection<ComLineViewModel> _comLineViewModels;
        private readonly ReadOnlyObservableCollection<ComInterfaceViewModel> _comInterfaceViewModels;
        /// <summary>
        /// Derived port-name lists, filled by the pipelines built in the constructor.
        /// </summary>
        private readonly ReadOnlyObservableCollection<string> _portsUsedAsInterface;
        private readonly ReadOnlyObservableCollection<string> _portsUsedByLines;

        private ComInterfaceViewModel _selectedComInterface;
        private ComLineViewModel _selectedComLine;
        private IEnumerable<string> _connectedDevices;
        private bool _selectedLineHasDevices;
        private string _comPortToAdd;
        private IEnumerable<string> _remainingComPorts;
        private InterfaceType _selectedInterfaceType;
        private SolidColorBrush _statusBackBrush;
        private string _statusDisplay;

        #endregion
        #region Свойства и приватная инициализация

        /// <summary>
        /// Remains null when the parameterless designer constructor is used.
        /// </summary>
        private IComInterfaceConfigData ComInterfaceModel { get; set; }

        public ReadOnlyObservableCollection<string> AvailableComPorts => _availableComPorts;
        public ReadOnlyObservableCollection<ComLineViewModel> ComLines => _comLineViewModels;
        public ReadOnlyObservableCollection<ComInterfaceViewModel> ComInterfaces => _comInterfaceViewModels;
        public ReadOnlyObservableCollection<string> PortsUsedAsInterface => _portsUsedAsInterface;
        public ReadOnlyObservableCollection<string> PortsUsedByLines => _portsUsedByLines;
        /// <summary>
        /// Keyed by ComPort, so AddOrUpdate for a port that already has an entry replaces that view
        /// model instead of adding a second one.
        /// </summary>
        internal SourceCache<ComInterfaceViewModel, string> ComInterfaceSource { get; }
        /// <summary>
        /// Keyed by LineNumber, so reloading a line with the same number replaces its view model.
        /// </summary>
        internal SourceCache<ComLineViewModel, int> ComLineSource { get; }
        public ComInterfaceViewModel SelectedComInterface
        {
            get => _selectedComInterface;
            set
            {
                // The port list is reloaded only when the selection changes to a different
                // non-null interface; this happens before the new value is stored and change
                // notification is raised.
                if (value != null && value != _selectedComInterface)
                {
                    Log.Verbose(value.ComPort);
                    UpdateComPortLists();
                }
                this.RaiseAndSetIfChanged(ref _selectedComInterface, value);
            }
        }
        public ComLineViewModel SelectedComLine
        {
            get => _selectedComLine;
            set => this.RaiseAndSetIfChanged(ref _selectedComLine, value);
        }

        public IEnumerable<string> ConnectedDevices
        {
            get => _connectedDevices;
            set => this.RaiseAndSetIfChanged(ref _connectedDevices, value);
        }

        public bool SelectedLineHasDevices
        {
            get => _selectedLineHasDevices;
            set => this.RaiseAndSetIfChanged(ref _selectedLineHasDevices, value);
        }

        public IEnumerable<string> RemainingComPorts
        {
            get => _remainingComPorts;
            set =>  this.RaiseAndSetIfChanged(ref _remainingComPorts, value);
        }


        public string SelectedComPort
        {
            get => _comPortToAdd;
            set => this.RaiseAndSetIfChanged(ref _comPortToAdd, value);
        }

        /// <summary>
        /// Every member of the enum, including none, which canAddComInterface rejects.
        /// </summary>
        public static IEnumerable<InterfaceType> InterfaceTypes => Enum.GetValues(typeof(InterfaceType)).Cast<InterfaceType>();

        public InterfaceType SelectedInterfaceType
        {
            get => _selectedInterfaceType;
            set => this.RaiseAndSetIfChanged(ref _selectedInterfaceType, value);
        }
        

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

        public ICommand AddComLineCommand { get; }

        public ICommand RemoveComLineCommand { get; }

        public ICommand AddComInterfaceCommand { get; }

        public ICommand RemoveComInterfaceCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand QuitCommand { get; }

        public ICommand RefreshComCommand { get; }

        /// <summary>
        /// Feeds AvailableComPorts; only UpdateComPortLists changes it. Being a field initializer,
        /// it exists before the constructor calls Connect on it.
        /// </summary>
        private readonly SourceList<string> ComPortSource = new SourceList<string>();
        #endregion
        #region Конструкторы
        /// <summary>
        /// Для дизайнера
        /// </summary>
        public InterfaceConfigViewModel() { }

        /// <summary>
        /// Конструктор основного окна драйвера конфигурации
        /// </summary>
        /// <param name="comInterfaceConfig"></param>
        public InterfaceConfigViewModel(IComInterfaceConfigData comInterfaceConfig)
        {
            ComInterfaceModel = comInterfaceConfig;
            //Создаём основные списки
            var comsSourceLink = ComPortSource.Connect();
            // Each Bind is followed by Subscribe because the DynamicData pipeline does nothing
            // until it is subscribed; without it the bound collection stays empty.
            comsSourceLink.Bind(out _availableComPorts).Subscribe();
            ComInterfaceSource = new SourceCache<ComInterfaceViewModel, string>(x => x.ComPort);
            ComLineSource = new SourceCache<ComLineViewModel, int>(x => x.LineNumber);
            var comLinesLink = ComLineSource.Connect();
            // comLinesLink is subscribed twice. One pipeline mirrors all lines. The other logs
            // each change, keeps lines whose ComPort is neither blank nor NoneString, projects
            // them to the port name and binds that list on the dispatcher.
            comLinesLink.Bind(out _comLineViewModels).Subscribe();
            //Инициализируем внутренний список используемых ComLine'ом портов
            comLinesLink.ForEachChange(x => Log.Debug($"{x.Reason}: {x.Key}"))
                .Filter(c => !string.IsNullOrWhiteSpace(c.ComPort) && c.ComPort != NoneString, true)
                .Transform(c => c.ComPort)
                .ObserveOnDispatcher()
                .Bind(out _portsUsedByLines).Subscribe();

            //Инициализируем внутренний список используемых Interfac'ом портов
            var interfaceLink = ComInterfaceSource.Connect();
            interfaceLink.Bind(out _comInterfaceViewModels).Subscribe();
            // No filter here, so PortsUsedAsInterface holds the port of every interface in the
            // cache. Below, PropertyChanged raised by the bound ComInterfaces collection, such as
            // when items are added or removed, triggers UpdateRemaining.
            interfaceLink.Transform(c => c.ComPort).Bind(out _portsUsedAsInterface).Subscribe();
            
            //Подписка на обновление списка доступных портов
            ComInterfaces.WhenAnyPropertyChanged().Subscribe(x => UpdateRemaining());
            //Условия активности команд (кнопки)
            AddComLineCommand = ReactiveCommand.Create(AddComLine);
            // Besides producing the enable flag, this has side effects on each selection change:
            // it fills ConnectedDevices and SelectedLineHasDevices from the model. Removal is
            // allowed only when the selected line has no connected sensors. The flag is recomputed
            // only when SelectedComLine changes.
            var canRemoveComLine = this.WhenAnyValue(x => x.SelectedComLine)
                .Select(selectedLine =>
                {
                    if (selectedLine != null)
                    {
                        var deviceSerials = ComInterfaceModel.GetConnectedSensors(selectedLine.ComLine);
                        ConnectedDevices = deviceSerials;
                        SelectedLineHasDevices = deviceSerials.Count > 0;
                        return !SelectedLineHasDevices;
                    }

                    return false;
                });

            // Example: port "COM3" with type Modbus and no interface yet on COM3 gives true. If
            // COM3 already appears in PortsUsedAsInterface, or the type is none, it gives false.
            // The flag is recomputed only when one of the two properties changes.
            var canAddComInterface = this.WhenAnyValue(x => x.SelectedComPort, y => y.SelectedInterfaceType, (newCom, newInterface) =>
                !string.IsNullOrWhiteSpace(newCom) && newCom != NoneString && newInterface != InterfaceType.none && !PortsUsedAsInterface.Contains(newCom));

            RemoveComLineCommand = ReactiveCommand.Create(RemoveComLine, canRemoveComLine);
            AddComInterfaceCommand = ReactiveCommand.Create(AddComInterface, canAddComInterface);

            // An interface can be removed only while none of the lines in ComLines uses its port.
            var canRemoveCom = this.WhenAnyValue(x => x.SelectedComInterface)
                .Select(comInterface => comInterface != null && !ComLines.Any(x => x.ComLine.ComPort == comInterface.ComPort));
            RemoveComInterfaceCommand = ReactiveCommand.Create(RemoveComInterface, canRemoveCom);
            RefreshComCommand = ReactiveCommand.Create(RefreshComPorts);
            SaveCommand = ReactiveCommand.Create(SaveConfiguration);
            QuitCommand = ReactiveCommand.Create(QuitConfig);

            // Queued on the current dispatcher, so it runs after the constructor has returned.
            // Ports are loaded first, then lines and interfaces, and RemainingComPorts last,
            // because that step needs both AvailableComPorts and ComInterfaces filled.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action)(() =>
            {
                Task.Delay(500);
                UpdateComPortLists();
                UpdateFromDataSource();
                UpdateRemaining();
            }));
            
        }

        private void UpdateRemaining()
        {
            // Example: available COM1, COM2, COM3 and an interface on COM2 give remaining COM1,
            // COM3. Except also drops duplicate names.
            var interfaces = ComInterfaces.Select(c => c.ComPort);
            var available = AvailableComPorts.ToList().Except(interfaces).ToList();
            // Assigns only when the sequence differs, so identical results raise no property
            // change.
            if (RemainingComPorts == null || !RemainingComPorts.SequenceEqual(available))
            {
                RemainingComPorts = available;
            }
        }

        private void RefreshComPorts()
        {
            // Queued on the dispatcher, with the same ordering as the initial load: ports first,
            // then remaining.
            Dispatcher.CurrentDispatcher.BeginInvoke((Action) (() =>
            {
                UpdateComPortLists();
                UpdateRemaining();
            }));
        }
        private void UpdateComPortLists()
        {
            var availablePorts = ComInterfaceModel.GetAvailableComPorts();

            // The whole list is replaced: ports the model no longer reports disappear from
            // AvailableComPorts.
            ComPortSource.Clear();
            ComPortSource.AddRange(availablePorts);
        }
        /// <summary>
        /// Обновление содержимого списков из источника данных
        /// </summary>
        private void UpdateFromDataSource()
        {
            //Обновляем список ComLine'ов
            var comLines = ComInterfaceModel.GetComLines().Select(x => new ComLineViewModel(x, this));
            // A fresh view model is built for every model line, and it replaces any entry with the
            // same key. Entries whose keys the model no longer returns are not removed.
            ComLineSource.AddOrUpdate(comLines);
            //Обновляем список Interface'ов
            var commInterfaces = ComInterfaceModel.GetComInterfaces().Select(x => new ComInterfaceViewModel(x, this));
            ComInterfaceSource.AddOrUpdate(commInterfaces);
        }
        #endregion
        #region Команды
        /// <summary>
        /// Закрывает конфигуратор без сохранения
        /// </summary>
        private void QuitConfig()
        {
            // Closes after CloseFunction's default 2000 ms delay and saves nothing.
            CloseFunction();
        }
        /// <summary>
        /// Сохранение текущий конфигурации
        /// </summary>
        private void SaveConfiguration()
        {
            // Order matters: the status is shown as Info, view-model state is written to the
            // model, then the model persists it.
            SetStatus(SavingText, StatusLevel.Info);
            UpdateCom();
            ComInterfaceModel.SaveData();
            // "Saved" replaces the status only if nothing during saving set a different status
            // text, so such a message is left showing.
            if (StatusDisplay==SavingText)
            {
                SetStatus("Saved", StatusLevel.Normal);
            }
            
        }
        /// <summary>
        /// Обновление списков ComLine и Interface из VM'ок - костыль
        /// </summary>
        private void UpdateCom()
        {
            // Iterates a copy of each collection; lines are saved before interfaces.
            foreach (var line in ComLines.ToList())
            {
                line.Save();
            }
            foreach (var inter in ComInterfaces.ToList())
            {
                inter.Save();
            }
        }

        /// <summary>
        /// Удаляет выбранный Interface
        /// </summary>
        private void RemoveComInterface()
        {
            var interfaceToRemove = SelectedComInterface.ComInterface;
            // The cache entry is removed only when the model reports that the removal succeeded.
            // The port name is read before that removal, for the log message.
            if (ComInterfaceModel.Remove(interfaceToRemove))
            {
                var removedComPort = SelectedComInterface.ComPort;
                ComInterfaceSource.Remove(SelectedComInterface);
                Log.Debug($"Removed {removedComPort}");
            }
        }
        /// <summary>
        /// Добавляет новый Interface
        /// </summary>
        private void AddComInterface()
        {
            Log.Debug($"{SelectedComPort}-{SelectedInterfaceType}");
            SetStatus("AddComInterface", StatusLevel.Normal);
            // Nothing is created when no free ports remain; only the status text changes.
            if (RemainingComPorts.Any())
            {
                // The model creates the interface and InitComInterface applies defaults. Type and
                // port name are then set on Config, and the view model is cached under that port.
                // Resetting SelectedComPort to NoneString disables the command until another port
                // is chosen.
                var newComInterface = ComInterfaceModel.AddComInterface(SelectedComPort);
                InitComInterface(newComInterface.Config, SelectedInterfaceType);
                newComInterface.Config.iIntType = SelectedInterfaceType;
                newComInterface.Config.stComPortName = SelectedComPort;
                ComInterfaceSource.AddOrUpdate(new ComInterfaceViewModel(newComInterface, this));
                SelectedComPort = NoneString;
            }
        }
        /// <summary>
        /// Инициализирует Interface значениями по умолчанию
        /// </summary>
        /// <param name="config"></param>
        /// <param name="selectedInterfaceType"></param>
        private static void InitComInterface(InterfaceProperty config, InterfaceType selectedInterfaceType)
        {
            // The base settings are 19200 baud, parity 0 and 1 stop bit. Modbus (RS485) overrides
            // them to 38400 baud with 2 stop bits. Any other type keeps the base settings.
            config.iIntType = selectedInterfaceType;
            config.iBaudrate = 19200;
            config.iParity = 0;
            config.iStoppbits = 1;
            switch (selectedInterfaceType)
            {
                case InterfaceType.Modbus:
                    config.iBaudrate = 38400;
                    config.iStoppbits = 2;
                    break;
            }
        }
        /// <summary>
        /// Удаляет выбранный ComLine
        /// </summary>
        private void RemoveComLine()
        {
            Log.Debug($"{DateTime.Now.ToLongTimeString()} {MethodBase.GetCurrentMethod().Name}");
            // Does nothing when no line is selected.
            ComLine lineToRemove = SelectedComLine?.ComLine;
            if (lineToRemove != null)
            {
                // The model decides. When it refuses, the number of connected sensors is shown as
                // an error status.
                if (ComInterfaceModel.CanRemove(lineToRemove))
                {
                    ComInterfaceModel.Remove(lineToRemove);
                    ComLineSource.Remove(SelectedComLine);
                }
                else
                {
                    var devices =
                        ComInterfaceModel.GetConnectedSensors(lineToRemove);
                    SetStatus(
                        $"The ComLine can not be removed. There are {devices.Count} devices connected",
                        StatusLevel.Error);
                }

            }
        }
        /// <summary>
        /// Добавляет новый ComLine
        /// </summary>
        private void AddComLine()
        {
            Log.Debug($"{DateTime.Now.ToLongTimeString()} {MethodBase.GetCurrentMethod().Name}");
            SetStatus("Add ComLine", StatusLevel.Normal);
            // The model creates the line, and its LineNumber becomes the cache key of the new view
            // model.
            ComLine newLine = ComInterfaceModel.AddNewComLine();
            ComLineSource.AddOrUpdate(new ComLineViewModel(newLine, this));
        }
        
        #endregion
        #region Логика и вспомогательные методы
        //Событие закрытия формы
        public event Action RequestClose;
        /// <summary>
        /// Virtual, so a derived class can replace how closing is requested; the base version only
        /// raises RequestClose for whoever subscribed.
        /// </summary>
        public virtual void Close()
        {
            RequestClose?.Invoke();
        }
        /// <summary>
        /// Blocks the calling thread for delay milliseconds (2000 by default) before raising
        /// RequestClose.
        /// </summary>
        private void CloseFunction(int delay=2000)
        {
            Task.Delay(delay).Wait();
            Close();
        }
        

        #endregion
        #region Статусная строка
        /// <summary>
        /// Метод установки статуса
        /// </summary>
        /// <param name="newStatus">текст сообщения</param>
        /// <param name="status">статус</param>
        public void SetStatus(string newStatus, StatusLevel status)
        {
            StatusDisplay = newStatus;
            // Any level without a case keeps NormalBackColor.
            var clr = NormalBackColor;
            switch (status)
            {
                case StatusLevel.Normal:
                    clr = NormalBackColor;
                    break;
                case StatusLevel.Info:
                    clr = InfoBackColor;
                    break;
                case StatusLevel.Error:
                    clr = ErrorBackColor;
                    break;
            }

            // Only the alpha is replaced: Error gives Red (255, 0, 0) as ARGB (150, 255, 0, 0), a
            // partly transparent red. A new brush is created on every call.
            var bcolor = Color.FromArgb(150, clr.R, clr.G, clr.B);
            StatusBackBrush = new SolidColorBrush(bcolor);
        }
        #endregion
    }
}
