/*
 * Edits one communication line and keeps a list of the serial ports it may still use. The ComLine
 * model is copied in on creation, and Save copies this view model back into it before adding it to
 * the parent's ComLineSource. Property changes on the parent's interfaces and lines, or on this
 * line's interface type, rebuild RemainingPortsForLine. Picking a port takes over that interface's
 * type. Every property change except HasChanges and RemainingPortsForLine marks the line as
 * changed, enabling SaveCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;

using Microsoft.Extensions.DependencyInjection;

using VeldaDor;
using EvteRexLogger;

using DynamicData;
using DynamicData.Binding;

using ReactiveUI;

namespace ModbusServiceConfig.InterfaceConfig.ViewModels
{

  
    public class ComLineViewModel : AbstractNotifyPropertyChanged, IComLineViewModel
    {
        /// <summary>
        /// Entry meaning no port; UpdateFromParent always puts it first in the list, and
        /// ComPortIsValid accepts it.
        /// </summary>
        private const string NoneString = "None";
        private bool _hasChanges;
        private string _comPort;
        private ComLine _comLine;
        private int _lineNumber;
        private string _name;
        private InterfaceType _interfaceType;
        private IEnumerable<string> _remainingPortsForLine;

        public InterfaceConfigViewModel Parent { get; private set; }

        public static IEnumerable<InterfaceType> InterfaceTypes => Enum.GetValues(typeof(InterfaceType)).Cast<InterfaceType>();

        private static ILog<ComLineViewModel> Log { get; } = LogProvider.GetLogger().GetService<ILog<ComLineViewModel>>();
        public bool HasChanges { get => _hasChanges; set => this.SetAndRaise(ref _hasChanges, value); }
        public string ComPort { get => _comPort; set => this.SetAndRaise(ref _comPort, value); }

        public ComLine ComLine
        {
            get => _comLine;
            // Runs CopyPropertiesFrom on the model, the reverse of the call in Save; the setter
            // raises no change notification of its own.
            private set
            {
                _comLine = value;
                this.CopyPropertiesFrom(value);
            }
        }

        public int LineNumber { get => _lineNumber; private set => this.SetAndRaise(ref _lineNumber, value); }
        public string Name { get => _name; set => this.SetAndRaise(ref _name, value); }
        public InterfaceType InterfaceType { get => _interfaceType; set => this.SetAndRaise(ref _interfaceType, value); }
        public IEnumerable<string> RemainingPortsForLine { get => _remainingPortsForLine; set => this.SetAndRaise(ref _remainingPortsForLine, value); }
        public ICommand SaveCommand { get; }

        public ComLineViewModel(ComLine comLine, InterfaceConfigViewModel parent)
        {
            // The model is copied in before the PropertyChanged handler is attached, so loading it
            // does not set HasChanges.
            ComLine = comLine;
            Parent = parent;

            Parent.ComInterfaces.WhenAnyPropertyChanged().Subscribe(x =>
            {
                UpdateFromParent("CI_WAPC: ");
            });

            Parent.ComLines.WhenAnyPropertyChanged().Subscribe(x =>
            {
                UpdateFromParent("CL_WAPC: ");
            });
            HasChanges = false;
            var canSave = this.WhenAnyValue(vm => vm.HasChanges);
            SaveCommand = ReactiveCommand.Create(SaveChanges, canSave);

            PropertyChanged += ComLineViewModel_PropertyChanged;

            // WhenAnyValue emits the current value at once, so both subscriptions run here; as the
            // handler is already attached, a type taken over from the port's interface now marks
            // the line as changed.
            this.WhenAnyValue(vm => vm.ComPort).Subscribe(x =>
            {
                UpdateInterface(x);
            });
            this.WhenAnyValue(vm => vm.InterfaceType).Subscribe(x =>
            {
                UpdateFromParent("vm_IT");
            });

        }

        public ComLineViewModel()
        {
            var comLine = new ComLine() { InterfaceType = InterfaceType.none, LineNumber = 1 };
            ComLine = comLine;
            Parent = new InterfaceConfigViewModel();
        }
        /// <summary>
        /// Reads the ComPort property, which holds the same value as the argument. When the first
        /// interface with that port has another type, the line adopts it, which rebuilds the port
        /// list through the InterfaceType subscription.
        /// </summary>
        private void UpdateInterface(string comPort)
        {
            if (ComPort == NoneString)
            {
                return;
            }

            var newInterface = Parent.ComInterfaces.FirstOrDefault(c => c.ComPort == ComPort);
            if (newInterface != null && newInterface.InterfaceType != InterfaceType)
            {
                InterfaceType = newInterface.InterfaceType;
            }

        }

        private void ComLineViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Log.Debug($"Changed: {e.PropertyName}");
            switch (e.PropertyName)
            {
                case nameof(HasChanges):
                case nameof(RemainingPortsForLine):
                    break;
                default:
                    HasChanges = true;
                    break;
            }
        }

        /// <summary>
        /// Builds the list as "None", then the current port, then unused ports of the line's type,
        /// or of any type when the type is none. Example: COM1 and COM3 of the line's type, COM2 of
        /// another, lines on COM1 and COM3, this line on COM1: matching COM1 and COM3 are both
        /// used, so the result is None, COM1.
        /// </summary>
        private void UpdateFromParent(string info)
        {
            try
            {
                Log.Debug(info + " @ " + this.Name);
                PrintInfo();
                var names = new List<string>();
                var allComPorts = Parent.ComInterfaces.Select(x => x.ComPort).ToList();
                var comPorts = allComPorts;

                // filter by interface type of the line
                if (this.InterfaceType != InterfaceType.none)
                {
                    comPorts = Parent.ComInterfaces.Where(x => x.InterfaceType == InterfaceType).Select(x => x.ComPort).ToList();
                }

                var usedComPorts = Parent.ComLines.Select(x => x.ComPort).ToList();
                var freeComPorts = comPorts.Except(usedComPorts);
                names.AddRange(freeComPorts);
                if (!string.IsNullOrEmpty(ComPort))
                {
                    names.Remove(ComPort);
                    // make sure that the current line com port is always the first 
                    names = names.Prepend(ComPort).ToList();
                }
                names.Remove(NoneString);
                names = names.Prepend(NoneString).ToList();
                // Assigning only when the sequence differs avoids a change event that, for a line
                // held in Parent.ComLines, would re-run this method for every subscribed line.
                if (RemainingPortsForLine == null || !RemainingPortsForLine.SequenceEqual(names))
                {
                    RemainingPortsForLine = names;
                }
            }
            catch (Exception e)
            {
                // Logged and rethrown, so the calling subscription still sees it.
                Log.Warning("Unexpected Exception", e);
                throw;
            }

        }

        private void SaveChanges()
        {
            Log.Debug($"{DateTime.Now.ToLongTimeString()} {MethodBase.GetCurrentMethod().Name}");
            // The saved status is posted before Save runs, so a validation failure there follows
            // it with an error status.
            Parent.SetStatus($"Saved Line {LineNumber}: {Name}", CustomModbusSensor.StatusLevel.Normal);
            Save();
        }

        private bool LineIsValid()
        {
            var isValid = true;
            isValid &= ComPortIsValid();

            return isValid;
        }

        /// <summary>
        /// A null port becomes "None", which raises a change and sets HasChanges. Any other port is
        /// valid only if an interface with that port has the line's type; an unknown port yields a
        /// null type, which never matches.
        /// </summary>
        private bool ComPortIsValid()
        {
            if (ComPort == null)
            {
                ComPort = NoneString;
            }

            if (ComPort == NoneString)
            {
                return true;
            }

            var type = Parent.ComInterfaces.FirstOrDefault(x => x.ComPort == ComPort)?.InterfaceType;
            return type == InterfaceType;
        }
        /// <summary>
        /// Validation runs before the HasChanges check, so an invalid line reports an error even
        /// when nothing changed.
        /// </summary>
        public void Save()
        {
            if (!LineIsValid())
            {
                Parent.SetStatus($"Error on Line {LineNumber}: {Name}", CustomModbusSensor.StatusLevel.Error);
                return;
            }

            if (!HasChanges)
            {
                return;
            }

            ComLine.CopyPropertiesFrom(this);
            Parent.ComLineSource.AddOrUpdate(this);
        }

        /// <summary>
        /// Logs at debug level how many interfaces and lines the parent holds and their ports.
        /// </summary>
        private void PrintInfo()
        {
            var comInterfaces = Parent.ComInterfaces;
            var comInterfaceKeys = Parent.ComInterfaces.Select(x => x.ComPort).ToList();
            var comLines = Parent.ComLines;
            var comLineKeys = Parent.ComLines.Select(x => x.ComPort).ToList();
            Log.Debug($"ComInterfaces: {comInterfaces.Count} >>{string.Join(";", comInterfaceKeys)}<<");
            Log.Debug($"ComLines: {comLines.Count} >>{string.Join(";", comLineKeys)}<< ");
        }
    }
}
