/*
 * Edits the serial settings of one communication interface: port name, interface type, baud rate,
 * parity and stop bits. They are read from the given CommInterface's config when the view model is
 * built. Interface type, baud rate and parity are written back to that config as soon as they
 * change, while Save copies all five at once. Any property change except HasChanges and
 * ReactiveObject's Changing and Changed flags marks the model as changed, which enables
 * SaveCommand. Saving validates first, then stores the fields, updates the parent's
 * ComInterfaceSource and reports status through the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using System.Windows.Input;

using VeldaDor;
using EvteRexLogger;
using DynamicData;
using Microsoft.Extensions.DependencyInjection;

using ReactiveUI;

namespace ModbusServiceConfig.InterfaceConfig.ViewModels
{
    public class ComInterfaceViewModel : ReactiveObject, IComInterfaceViewModel
    {
        private bool _hasChanges;
        private string _comPort;
        private InterfaceType _interfaceType;
        private Baudrate _baudrate;
        private Parity _parity;
        private Stopbits _stopbits;
        /// <summary>
        /// Decides whether SaveCommand can run; the PropertyChanged handler sets it to true, and
        /// only the constructor resets it to false.
        /// </summary>
        public bool HasChanges { get => _hasChanges; set => this.RaiseAndSetIfChanged(ref _hasChanges, value, nameof(HasChanges)); }
        public string ComPort { get => _comPort; set => this.RaiseAndSetIfChanged(ref _comPort, value); }
        public InterfaceType InterfaceType
        {
            get => _interfaceType;
            // Writes the new type straight into the config before raising the change, so the
            // config holds it even if Save never runs; an equal value leaves the config untouched.
            set
            {
                if (_interfaceType != value)
                {
                    ComInterface.Config.iIntType = value;
                }
                this.RaiseAndSetIfChanged(ref _interfaceType, value);
            }
        }

        public static IEnumerable<InterfaceType> InterfaceTypes => Enum.GetValues(typeof(InterfaceType)).Cast<InterfaceType>();

        public static IEnumerable<Baudrate> Baudrates => Enum.GetValues(typeof(Baudrate)).Cast<Baudrate>();
        public Baudrate Baudrate
        {
            get => _baudrate;
            set
            {
                if (_baudrate != value)
                {
                    ComInterface.Config.iBaudrate = (int)value;
                }
                this.RaiseAndSetIfChanged(ref _baudrate, value);
            }
        }

        public static IEnumerable<Parity> Parities => Enum.GetValues(typeof(Parity)).Cast<Parity>();
        public Parity Parity
        {
            get => _parity;
            set
            {
                if (_parity != value)
                {
                    ComInterface.Config.iParity = (int)value;
                }
                this.RaiseAndSetIfChanged(ref _parity, value);
            }
        }
        /// <summary>
        /// Unlike the three settings above, stop bits and the port name reach the config only
        /// through Save.
        /// </summary>
        public Stopbits SelectedStopbits { get => _stopbits; set => this.RaiseAndSetIfChanged(ref _stopbits, value); }
        public static IEnumerable<Stopbits> StopbitValues => Enum.GetValues(typeof(Stopbits)).Cast<Stopbits>();
        public InterfaceConfigViewModel Parent { get; }
        public CommInterface ComInterface { get; }
        public ICommand SaveCommand { get; }


        private static ILog<ComInterfaceViewModel> Log { get; } = LogProvider.GetLogger().GetService<ILog<ComInterfaceViewModel>>();

        /// <summary>
        /// The fields are loaded before the PropertyChanged handler is attached at the end, so
        /// filling them does not set HasChanges; the setters only write the config's own values
        /// back into it.
        /// </summary>
        public ComInterfaceViewModel(CommInterface commInterface, InterfaceConfigViewModel parentViewModel)
        {
            Parent = parentViewModel;
            ComInterface = commInterface;
            ComPort = ComInterface.Config.stComPortName;
            InterfaceType = ComInterface.Config.iIntType;
            Baudrate = (Baudrate)ComInterface.Config.iBaudrate;
            Parity = (Parity)ComInterface.Config.iParity;
            SelectedStopbits = (Stopbits)ComInterface.Config.iStoppbits;
            HasChanges = false;
            IObservable<bool> canSave = this.WhenAnyValue(vm => vm.HasChanges);
            SaveCommand = ReactiveCommand.Create(SaveChanges, canSave);

            PropertyChanged += ComInterfaceViewModel_PropertyChanged;
        }

        private void ComInterfaceViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Log.Debug("Interface Changed: " + e.PropertyName);
            switch (e.PropertyName)
            {
                case nameof(HasChanges):
                case nameof(Changing):
                case nameof(Changed):
                    break;
                default:
                    HasChanges = true;
                    break;
            }
        }

        /// <summary>
        /// Creates an empty parent and leaves ComInterface and SaveCommand unset.
        /// </summary>
        public ComInterfaceViewModel() => Parent = new InterfaceConfigViewModel();

        private void SaveChanges()
        {
            Log.Debug($"{DateTime.Now.ToLongTimeString()} {MethodBase.GetCurrentMethod().Name}");
            if (ValidateComInterface())
            {
                Save();
                Parent.SetStatus($"Interface Saved", CustomModbusSensor.StatusLevel.Normal);
            }
        }

        /// <summary>
        /// Checks the fields in order and stops at the first failure, posting an error status on
        /// the parent; a baud rate equal to the enum's default value fails.
        /// </summary>
        private bool ValidateComInterface()
        {
            var isValid = true;
            if (Baudrate == default)
            {
                Parent.SetStatus($"The Baudrate field must not be zero", CustomModbusSensor.StatusLevel.Error);
                return false;
            }
            if (string.IsNullOrEmpty(Parity.ToString()))
            {
                Parent.SetStatus($"The Parity field must not be empty", CustomModbusSensor.StatusLevel.Error);
                return false;
            }
            if (string.IsNullOrEmpty(SelectedStopbits.ToString()))
            {
                Parent.SetStatus($"The Stopbits field must not be empty", CustomModbusSensor.StatusLevel.Error);
                return false;
            }

            return isValid;
        }

        /// <summary>
        /// Runs no validation of its own, unlike SaveChanges, and leaves HasChanges as it is after
        /// pushing this view model into the parent's DynamicData source.
        /// </summary>
        public void Save()
        {
            ComInterface.Config.stComPortName = ComPort;
            ComInterface.Config.iIntType = InterfaceType;
            ComInterface.Config.iBaudrate = (int)Baudrate;
            ComInterface.Config.iParity = (int)Parity;
            ComInterface.Config.iStoppbits = (int)SelectedStopbits;

            Parent.ComInterfaceSource.AddOrUpdate(this);
        }
    }
}
