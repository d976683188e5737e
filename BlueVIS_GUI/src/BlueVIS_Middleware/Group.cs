using System.Collections.Generic;
using System.ComponentModel;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// A group of sensors: a fermenter (Type "fermenter", made from the sensors the service reports)
    /// or a custom group (Type "group") that the operator puts together. Stored in SensorGroup.
    /// </summary>
    public class Group : INotifyPropertyChanged
    {
        private string _name;
        private int _id = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A new, empty custom group; it gets its ID when it is saved.</summary>
        public Group() : this("", "group", -1)
        {
        }

        public Group(string name, string type, int id)
        {
            _name = name;
            Type = type;
            ID = id;
            Sensors = new List<Sensor>();
        }

        public Group(string name, List<Sensor> sensors, string type) : this(name, type, -1)
        {
            addSensor(sensors);
        }

        /// <summary>
        /// Row ID in SensorGroup; -1 until the group is stored. The favourites and colours that the
        /// group editor gave the sensors of a new group under -1 move to the ID it gets.
        /// </summary>
        public int ID
        {
            get => _id;
            set
            {
                if (_id < 0 && value >= 0 && Sensors != null)
                {
                    foreach (var sensor in Sensors)
                    {
                        if (sensor.GetIsFavoriteInGroup(_id))
                        {
                            sensor.AddFavoriteGroup(value);
                            sensor.RemFavoriteGroup(_id);
                        }
                        sensor.SetColorForGroup(sensor.GetColor(_id, true), value);
                        sensor.SetColorForGroup("no", _id);
                    }
                }
                _id = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }

        public string Type { get; set; }

        public List<Sensor> Sensors { get; }

        public void addSensor(Sensor sensor)
        {
            if (!Sensors.Contains(sensor))
            {
                Sensors.Add(sensor);
            }
        }

        public void addSensor(List<Sensor> sensors)
        {
            foreach (var sensor in sensors)
            {
                addSensor(sensor);
            }
        }
    }
}
