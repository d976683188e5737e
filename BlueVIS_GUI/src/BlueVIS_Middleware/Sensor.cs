using System.Collections.Generic;
using System.ComponentModel;
using VeldaDor;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// One element of a sensor as the GUI shows it: the live value from the service's pipe, the
    /// stored row of the Sensor table, and the per-group favourite flags and colours.
    /// </summary>
    public class Sensor : INotifyPropertyChanged
    {
        private double _value;
        private string _unit;
        private double _minValue;
        private double _maxValue;
        private string _fermenter;
        private string _state;
        private string _sensorType;
        private string _color;
        private bool _hasError;
        private bool _ownAxes;
        private bool _groupAxes;
        private int _currentGroup = -1;
        private readonly HashSet<int> _favoriteGroups = new HashSet<int>();
        private readonly Dictionary<int, string> _groupColors = new Dictionary<int, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public Sensor(string name, double value, string unit, double minValue, double maxValue, string fermenter, string state, string sensorType, string element, string serial, string color)
            : this(-1, name, value, unit, minValue, maxValue, fermenter, state, sensorType, element, serial, color)
        {
        }

        public Sensor(int id, string name, double value, string unit, double minValue, double maxValue, string fermenter, string state, string sensorType, string element, string serial, string color)
        {
            ID = id;
            Name = name;
            _value = value;
            _unit = unit;
            _minValue = minValue;
            _maxValue = maxValue;
            _fermenter = fermenter;
            _state = state;
            _sensorType = sensorType;
            Element = element;
            Serial = serial;
            _color = color;
            AlertAccepted = true;
            AlertCleared = true;
        }

        public static Sensor FromSensorvalue(string name, string element, Sensorvalue value)
        {
            return new Sensor(name, value.Value, value.Unit, value.Minimum, value.Maximum, value.Fermenter, value.Status,
                value.Type.ToString(), element, value.Serial, (value.Color ?? "").Replace("0x", "#"));
        }

        /// <summary>Row ID in the Sensor table; -1 until the sensor is stored.</summary>
        public int ID { get; set; }
        public string Name { get; set; }
        public string Element { get; set; }
        public string Serial { get; set; }

        public double Value { get => _value; set { _value = value; Changed(nameof(Value)); } }
        public string Unit { get => _unit; set { _unit = value; Changed(nameof(Unit)); } }
        public double MinValue { get => _minValue; set { _minValue = value; Changed(nameof(MinValue)); } }
        public double MaxValue { get => _maxValue; set { _maxValue = value; Changed(nameof(MaxValue)); } }
        public string Fermenter { get => _fermenter; set { _fermenter = value; Changed(nameof(Fermenter)); } }
        public string State { get => _state; set { _state = value; Changed(nameof(State)); } }
        public string SensorType { get => _sensorType; set { _sensorType = value; Changed(nameof(SensorType)); Changed(nameof(Position)); } }
        /// <summary>The sensor's own colour ("#rrggbb"), used where a group sets none.</summary>
        public string Color { get => _color; set { _color = value; Changed(nameof(Color)); } }
        public bool HasError { get => _hasError; set { _hasError = value; Changed(nameof(HasError)); } }

        /// <summary>Where the detail view lists the sensor: gas "entry", gas "exit", "soft" sensors, or the "main" data.</summary>
        public string Position
        {
            get
            {
                switch (_sensorType)
                {
                    case nameof(Sensortype.Ingas):
                    case nameof(Sensortype.Massflow_in):
                        return "entry";
                    case nameof(Sensortype.Outgas):
                    case nameof(Sensortype.Massflow_out):
                        return "exit";
                    case nameof(Sensortype.Softsensor):
                        return "soft";
                    default:
                        return "main";
                }
            }
        }

        /// <summary>False from the moment an alert is raised until the operator accepts it.</summary>
        public bool AlertAccepted { get; set; }
        /// <summary>False from the moment an alert is raised until the operator clears it.</summary>
        public bool AlertCleared { get; set; }

        /// <summary>The chart shows the sensor on its own axis.</summary>
        public bool OwnAxes { get => _ownAxes; set { _ownAxes = value; Changed(nameof(OwnAxes)); } }
        /// <summary>The chart shows the sensor on the axis shared by its unit.</summary>
        public bool GroupAxes { get => _groupAxes; set { _groupAxes = value; Changed(nameof(GroupAxes)); } }

        /// <summary>Favourite in the group last given to <see cref="CurrentGroup"/>.</summary>
        public bool Favorite => GetIsFavoriteInGroup(_currentGroup);
        public bool CurrentFavorite => GetIsFavoriteInGroup(_currentGroup);
        public Sensor SensorSelf => this;

        public void CurrentGroup(int groupID)
        {
            _currentGroup = groupID;
            Changed(nameof(Favorite));
            Changed(nameof(CurrentFavorite));
        }

        public bool GetIsFavoriteInGroup(int groupID) => _favoriteGroups.Contains(groupID);

        public void AddFavoriteGroup(int groupID)
        {
            _favoriteGroups.Add(groupID);
            Changed(nameof(CurrentFavorite));
        }

        public void RemFavoriteGroup(int groupID)
        {
            _favoriteGroups.Remove(groupID);
            Changed(nameof(CurrentFavorite));
        }

        /// <summary>Colour of the sensor in a group; "no" means the sensor's own colour.</summary>
        public void SetColorForGroup(string color, int groupID)
        {
            _groupColors[groupID] = color;
        }

        /// <summary>
        /// The colour to draw the sensor with in a group: the group's colour, else the sensor's own.
        /// For a new group row (forInsert) a group without a colour of its own gives "no".
        /// </summary>
        public string GetColor(int groupID, bool forInsert = false)
        {
            if (_groupColors.TryGetValue(groupID, out var color) && !string.IsNullOrEmpty(color) && color != "no")
            {
                return color;
            }
            return forInsert ? "no" : Color;
        }

        private void Changed(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
