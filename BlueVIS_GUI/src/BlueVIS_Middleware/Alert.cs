/*
 * Keeps a record of a sensor reading that crossed its limits or was critical, and lets a user
 * acknowledge and clear it. The constructor copies the sensor's value, limits, unit, label and
 * fermenter once, so later sensor updates do not change the alert, and it resets the sensor's
 * accepted and cleared flags. After an AlertCollection adds the alert and passes itself in through
 * SetAlertCollection, setting Explanation or Accepted reports back to that collection so its
 * counters change. Every property change is also raised through PropertyChanged for bound views.
 */
using System;
using System.ComponentModel;

namespace BlueVIS_Middleware
{
    public class Alert : INotifyPropertyChanged
    {
        private readonly Sensor _sensor;
        private readonly double _value;
        private readonly double _min;
        private readonly double _max;
        private readonly string _unit;
        private readonly string _label;
        private readonly string _fermenter;
        private readonly DateTime _time;
        private bool _accepted;
        private bool _cleared;
        private string _alerttext;
        /// <summary>
        /// Back-reference set by AlertCollection.Add; while it is null, notifications to a
        /// collection are skipped.
        /// </summary>
        private AlertCollection _isInAlertCollection;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructs a new alert; raised for max/min and critical values
        /// Property: maintains if an alert is accepted or not => is true if somebody has acknowledged an alert
        /// </summary>
        /// <param name="sensor">Which sensor raised the alert</param>
        /// <param name="time">Which time did the alert occur</param>
        /// <param name="alerttext">which alert - possibilities (max/min) or (critical)</param>
        public Alert(Sensor sensor, DateTime time, string alerttext = "max/min")
        {
            _sensor = sensor;
            _time = time;
            // Reading taken at construction time; Value keeps returning it even after the sensor
            // updates.
            _value = _sensor.Value;
            _min = _sensor.MinValue;
            _max = _sensor.MaxValue;
            _unit = _sensor.Unit;
            // Name and element joined by a dot, so a sensor named T with element 1 gives the label
            // T.1.
            _label = _sensor.Name + "." + _sensor.Element;
            _fermenter = _sensor.Fermenter;
            _alerttext = alerttext;
            // Resets the sensor's flags so a new alert starts unacknowledged and uncleared, even
            // if an earlier alert on the same sensor was handled.
            sensor.AlertAccepted = false;
            sensor.AlertCleared = false;
        }

        /// <summary>Gets the sensor that raised the event</summary>
        public Sensor AffectedSensor => _sensor;

        /// <summary>Gets the time when this event occured</summary>
        public DateTime Time => _time;

        /// <summary>Gets the label of the sensor</summary>
        public string Label => _label;

        /// <summary>Gets the fermenter number</summary>
        public string Fermenter => _fermenter;

        /// <summary>Gets the unit of the sensor</summary>
        public string Unit => _unit;

        /// <summary>Gets the max value of this sensor</summary>
        public double MaxValue => _max;

        /// <summary>Gets the min value of this sensor</summary>
        public double MinValue => _min;

        /// <summary>Gets the current value of this sensor</summary>
        public double Value => _value;

        /// <summary>Get/Sets an explanation for this event</summary>
        public string Explanation
        {
            get => _alerttext;
            set
            {
                // Writing an explanation counts as acknowledging: it notifies the collection and
                // marks the sensor accepted, but leaves _accepted as it was.
                _alerttext = value;
                NotifyAcceptedAlertCollection();
                _sensor.AlertAccepted = true;
                Changed("Explanation");
            }
        }

        /// <summary>Gets/Set whether the alert has been acknowledged by a user</summary>
        public bool Accepted
        {
            get => _accepted;
            set
            {
                // Every assignment, true or false and even a repeated value, notifies the
                // collection, which moves one alert from the active count to the accepted count,
                // and sets the sensor flag to true.
                _accepted = value;
                NotifyAcceptedAlertCollection();
                _sensor.AlertAccepted = true;
                Changed("Accepted");
            }
        }

        /// <summary>
        /// status of the alarm - cleared only if alert value now is higher than min or lower than max
        /// </summary>
        public bool Cleared
        {
            get => _cleared;
            set
            {
                // Only this alert and its sensor flag change; the collection is not told, so its
                // counters do not reflect clearing.
                _cleared = value;
                _sensor.AlertCleared = true;

                Changed("Cleared");
            }
        }

        /// <summary>Sets the alert collection for this alert</summary>
        /// <param name="collection">The alert collection this alert was added to</param>
        internal void SetAlertCollection(AlertCollection collection)
        {
            // Called by AlertCollection.Add; if the alert is added to more than one collection,
            // the last call decides which one receives notifications.
            _isInAlertCollection = collection;
        }

        /// <summary>Notify the alert collection</summary>
        private void NotifyAcceptedAlertCollection()
        {
            _isInAlertCollection?.AlertAccepted(this);
        }

        /// <summary>Remove this alert from the alert collection</summary>
        private void RemoveAlertFromAlertCollection()
        {
            _isInAlertCollection?.AlertRemove(this);
        }

        /// <summary>Report the change to an event listener</summary>
        /// <param name="propertyName">Property that has been changed</param>
        private void Changed(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
