/*
 * Wraps a CustomModbusChannel so its settings can be edited and shown in a bound UI. The
 * constructor fills the view model from the channel with CopyPropertiesFrom, keeps OutputType and
 * WriteMode in step, gives a default color, builds the write-source text, and only then subscribes
 * to its own PropertyChanged. From then on, edits raise HasChanges, and edits to how the register
 * is read also clear WriteValueAvailable. UpdateChannelValues pulls live readings from the channel
 * without marking changes, and Save copies the edited values back into the channel.
 */
using VeldaDor;
using static VeldaDor.Fremdsensor;
using DynamicData.Binding;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace ModbusServiceConfig.CustomModbusSensor.ViewModels
{
    public class ChannelViewModel : AbstractNotifyPropertyChanged
    {
        private string _name;
        private ItemFunction _itemFunction;
        private ushort _register;
        private ModbusFunction _function;
        private Datatype _dataType;
        private string _modbusValue;
        private double _resultFactor;
        private double _resultOffset;
        private string _modbusResult;
        private string _unit;
        private float _minValue;
        private float _maxValue;
        private Outtype outputType;
        private string _outSource;
        private WriteMode _writeMode;
        private float _outValue;
        private string _ChannelStatus;
        private string _outputSourceDisplay;
        private bool hasChanges;
        private string _colorValue;

        [DisplayName( "Channel Name" )]
        public string Name
        {
            get => _name;
            set
            {
                // Spaces become underscores before the value is stored, so "Flow rate" is kept as
                // "Flow_rate".
                var name = RemoveIllegalCharacters( value );
                SetAndRaise( ref _name, name );
            }
        }

        public ItemFunction ItemFunction
        {
            get => _itemFunction;
            set
            {
                SetAndRaise( ref _itemFunction, value );
                // Unlike the other properties, this one is written through to the channel at once
                // instead of waiting for Save.
                ModbusChannel.ItemFunction = value;
            }
        }

        [DisplayName( "Register" )]
        public ushort ModbusRegister
        {
            get => _register;
            set => SetAndRaise( ref _register, value );
        }

        [DisplayName( "Function" )]
        public ModbusFunction ModbusFunction
        {
            get => _function;
            set => SetAndRaise( ref _function, value );
        }

        [DisplayName( "Datatype" )]
        public Datatype DataType
        {
            get => _dataType;
            set => SetAndRaise( ref _dataType, value );
        }

        [DisplayName( "RawData" )]
        public string ModbusValue
        {
            get => _modbusValue;
            set => SetAndRaise( ref _modbusValue, value );
        }

        [DisplayName( "Factor" )]
        public double ResultFactor
        {
            get => _resultFactor;
            set => SetAndRaise( ref _resultFactor, value );
        }

        [DisplayName( "Offset" )]
        public double ResultOffset
        {
            get => _resultOffset;
            set => SetAndRaise( ref _resultOffset, value );
        }

        [DisplayName( "Value" )]
        public string ModbusResult
        {
            get => _modbusResult;
            set => SetAndRaise( ref _modbusResult, value );
        }

        [DisplayName( "Unit" )]
        public string Unit
        {
            get => _unit;
            set => SetAndRaise( ref _unit, value );
        }

        [DisplayName( "Min." )]
        public float MinValue
        {
            get => _minValue;
            set => SetAndRaise( ref _minValue, value );
        }

        [DisplayName( "Max." )]
        public float MaxValue
        {
            get => _maxValue;
            set => SetAndRaise( ref _maxValue, value );
        }

        private Outtype OutputType
        {
            get => outputType;
            set
            {
                SetAndRaise( ref outputType, value );
                // OutputType and WriteMode mirror each other by a numeric cast. The inequality
                // checks stop the recursion: setting OutputType to X sets WriteMode to X, whose
                // setter then finds both equal and stops. This relies on both enums sharing the
                // same numeric values.
                if ( WriteMode != (WriteMode) value ) //Is Outputtype=Writemode?
                {
                    //If not sync Writemode to Outputtype
                    WriteMode = (WriteMode) value;
                }
            }
        }

        public string OutSource
        {
            get => _outSource;
            set => SetAndRaise( ref _outSource, value );
        }

        [DisplayName( "Write Mode" )]
        public WriteMode WriteMode
        {
            get => _writeMode;
            set
            {
                SetAndRaise( ref _writeMode, value );

                // Compared as int because the two enum types differ.
                if ( (int) WriteMode != (int) OutputType )
                {
                    OutputType = (Outtype) WriteMode;
                }
            }
        }

        [DisplayName( "Write Value" )]
        public float OutValue
        {
            get => _outValue;
            set => SetAndRaise( ref _outValue, value );
        }

        [DisplayName( "State" )]
        public string ChannelStatus
        {
            get => _ChannelStatus;
            set => SetAndRaise( ref _ChannelStatus, value );
        }

        [DisplayName( "Source" )]
        public string OutputSourceDisplay
        {
            get => _outputSourceDisplay;
            set => SetAndRaise( ref _outputSourceDisplay, value );
        }

        public bool HasChanges
        {
            get => hasChanges;
            // Outside code can only clear this flag, through ResetHasChanges; the handler sets it.
            private set => SetAndRaise( ref hasChanges, value );
        }

        public bool WriteValueAvailable
        {
            get => _writeValueAvailable;
            set => SetAndRaise( ref _writeValueAvailable, value );
        }

        /// <summary>
        /// Starts true and is cleared by the handler when function, datatype, register or write
        /// mode are edited.
        /// </summary>
        private bool _writeValueAvailable = true;

        /// <summary>
        /// The model behind this view model; the constructor makes sure it is never null.
        /// </summary>
        internal readonly CustomModbusChannel ModbusChannel;
        public string ColorValue
        {
            get => _colorValue;
            set => SetAndRaise( ref _colorValue, value );
        }

        public ChannelViewModel( CustomModbusChannel channel )
        {
            // A null channel is replaced by a fresh CustomModbusChannel, so the later calls on it
            // need no null checks.
            ModbusChannel = channel ?? new CustomModbusChannel();
            this.CopyPropertiesFrom( ModbusChannel );
            // OutputType is private, so it is assigned here explicitly; going through its setter
            // also sets WriteMode to the same value.
            OutputType = ModbusChannel.OutputType; //Calls setter to sync Outputtype into Writemode
            OutSource = ModbusChannel.OutSource;
            var color = ColorValue;
            // With no stored color, RoyalBlue is converted to its string form and used as the
            // default.
            if ( string.IsNullOrEmpty( color ) )
            {
                var converter = new ColorConverter();
                color = converter.ConvertToString( Colors.RoyalBlue );
                ColorValue = color;
            }
            LoadWriteOutputSource();
            //setting everything is done; then register eventhandler :
            this.PropertyChanged += ChannelViewModel_PropertyChanged;
            // All assignments above happen before the handler is attached, so loading a channel
            // doesn't count as an edit.
            HasChanges = false; //gui refresh
        }

        private void ChannelViewModel_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            try
            {
                // Sorts properties into three groups: ignored, layout changes that mark changes
                // and invalidate the write value, and all others, which only mark changes.
                switch ( e.PropertyName )
                {
                    // Live readings, display text and the flags themselves are ignored. Ignoring
                    // HasChanges and WriteValueAvailable keeps the handler from reacting to its
                    // own assignments.
                    case nameof( ModbusValue ):
                    case nameof( ModbusResult ):
                    case nameof( OutputSourceDisplay ):
                    case nameof( OutValue ):
                    case nameof( ChannelStatus ):
                    case nameof( WriteValueAvailable ):
                    case nameof( HasChanges ):
                    case nameof( ChannelViewModel_PropertyChanged ):
                        break;

                    // These change which register is read and how it is decoded, so a write value
                    // is no longer treated as available.
                    case nameof( ModbusFunction ):
                    case nameof( DataType ):
                    case nameof( ModbusRegister ):
                    case nameof( WriteMode ):
                        WriteValueAvailable = false;
                        HasChanges = true;
                        Log.Debug( "Changed cvm " + e.PropertyName );
                        break;

                    default:
                        Log.Debug( "Changed cvm " + e.PropertyName );
                        HasChanges = true;
                        break;
                }
            }
            catch ( Exception ex )
            {
                Log.Warning( "Unexpected Exception", ex );
                // After logging, the exception is rethrown so the property setter that raised the
                // event still fails.
                throw;
            }
        }

        public void ResetHasChanges()
        {
            HasChanges = false;
        }

        private void LoadWriteOutputSource()
        {
            try
            {
                // WriteMode values not listed below keep this text.
                var outString = "Not selected-";
                switch ( WriteMode )
                {
                    case WriteMode.Constant:
                        // For example, Constant with OutValue 5 gives "Constant: 5".
                        outString = "Constant: " + OutValue;
                        break;
                    case WriteMode.Sensor:
                        outString = "Select Sensor!";
                        // In Sensor mode the display shows the OutSource text as it stands.
                        outString = OutSource;
                        break;
                    case WriteMode.SingleWrite:
                        outString = "Single: " + OutValue;
                        break;
                    case WriteMode.ChangeModbusId:
                        outString = "Change ModbusId";
                        break;
                    case WriteMode.ReadOnly:
                        outString = "ReadOnly";
                        break;
                }
                // This runs only from the constructor before the handler is attached, so setting
                // the display here doesn't raise HasChanges.
                OutputSourceDisplay = outString;
                Log.Debug( ">>OutSourceDisplay: " + outString + " " ); ;

            }
            catch ( Exception ex )
            {
                Log.Warning( "Unexpected Exception", ex );
                throw;
            }
        }

        /// <summary>
        /// Resolved once for the type from the logger provider's service lookup and cast to the
        /// typed logger interface.
        /// </summary>
        static EvteRexLogger.ILog<ChannelViewModel> Log { get; } = (EvteRexLogger.ILog<ChannelViewModel>) EvteRexLogger.LogProvider.GetLogger().GetService( typeof( EvteRexLogger.ILog<ChannelViewModel> ) );


        /// <summary>
        /// Only blanks are replaced. A null input would throw on Replace.
        /// </summary>
        private string RemoveIllegalCharacters( string stringValue )
        {
            //trick to remove illegal characters : sql statement with sqlite and AS <PARAMETER> forbid characters like -!^#+. Minus gets parsed as a minus operand. So forbid blank for now
            var newString = stringValue.Replace( ' ', '_' );
            return newString;
        }

        public void UpdateChannelValues()
        {
            // These three properties are in the ignored group of the handler, so polling live
            // values never marks the channel as changed.
            ModbusValue = ModbusChannel.ModbusResultValue.ToString();
            ModbusResult = ModbusChannel.ResultValue.ToString();
            ChannelStatus = ModbusChannel.Sensorstate.ToString();
        }

        public void Save()
        {
            // Copies the edited properties back, then sets OutputType explicitly because it is
            // private here. ItemFunction has already been written through by its setter.
            ModbusChannel.CopyPropertiesFrom( this );
            ModbusChannel.OutputType = OutputType;
        }
    }
}
