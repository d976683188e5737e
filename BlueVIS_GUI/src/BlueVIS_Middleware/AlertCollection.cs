/*
 * Holds the raised alerts together with running totals a view can bind to: all alerts, those not
 * yet accepted, and those accepted. Add links each alert back to this collection, after which the
 * alert calls AlertAccepted or AlertRemove to keep the totals in step. The totals are adjusted by
 * increments rather than recounted from the list. Each counter setter raises PropertyChanged, and
 * changing the active count also recomputes AlertActive.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace BlueVIS_Middleware
{
    public class AlertCollection : INotifyPropertyChanged
    {
        /// <summary>
        /// Callers only receive filtered copies from GetAlertList, so changes they make to those
        /// copies do not reach this store.
        /// </summary>
        private readonly ObservableCollection<Alert> _alerts;
        private int _alertCount;
        private bool _alertActive;
        private int _alertActiveCount;
        private int _alertAcceptedCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public AlertCollection()
        {
            _alerts = new ObservableCollection<Alert>();
            _alertCount = 0;
            _alertActive = false;
            _alertActiveCount = 0;
            _alertAcceptedCount = 0;
        }

        /// <summary>Gets the current number of alets</summary>
        public int AlertCount { get => _alertCount; private set { _alertCount = value; Changed(nameof(AlertCount)); } }

        /// <summary>Gets the current number of not-accepted alerts</summary>
        public int AlertActiveCount { get => _alertActiveCount; private set { _alertActiveCount = value; Changed(nameof(AlertActiveCount)); AlertActive = (_alertActiveCount == 0) ? false : true; } }

        /// <summary>Gets the current number of accepted alerts</summary>
        public int AlertAcceptedCount { get => _alertAcceptedCount; private set { _alertAcceptedCount = value; Changed(nameof(AlertAcceptedCount)); } }

        /// <summary>Gets whether there is currently an active alert in this collection</summary>
        public bool AlertActive { get => _alertActive; private set { _alertActive = value; Changed(nameof(AlertActive)); } }

        /// <summary>returns a list of all alerts, that are underways = (not accepted or not clear) </summary>
        /// <returns>alert list (one sensor multiple alerts possible)</returns>
        public ObservableCollection<Alert> GetAlertList()
        {
            // Keeps an alert unless it is both accepted and cleared; for example, an alert that is
            // accepted but not cleared stays in the list. A new collection is built on each call,
            // so it does not follow later additions.
            return new ObservableCollection<Alert>(_alerts.Where(alert => !alert.Accepted || !alert.Cleared));
        }

        /// <summary>Adds a new alert to this collection</summary>
        /// <param name="alert">alert to add</param>
        public void Add(Alert alert)
        {
            _alerts.Add(alert);
            // Links the alert to this collection so that its later acceptance can update the
            // counters here.
            alert.SetAlertCollection(this);
            AlertCount += 1;

            // Reads the alert's own flag when it is added; an alert that is already accepted goes
            // straight into the accepted count.
            if (!alert.Accepted)
            {
                AlertActiveCount += 1;
                AlertActive = true;
            }
            else
            {
                AlertAcceptedCount += 1;
            }
        }

        /// <summary>Notifies that an alert has been accepted</summary>
        /// <param name="alert">The alert being accepted</param>
        internal void AlertAccepted(Alert alert)
        {
            // Moves one alert from active to accepted; for example, active 2 and accepted 0 become
            // 1 and 1, and AlertActive stays true until the active count reaches 0.
            AlertAcceptedCount += 1;
            AlertActiveCount -= 1;
        }

        /// <summary>Remove the alert from the collection</summary>
        /// <param name="alert">The alert being removed</param>
        internal void AlertRemove(Alert alert)
        {
            // Decreases whichever total the alert's Accepted flag places it in, before the alert
            // is taken out of the list.
            if (alert.Accepted)
            {
                AlertAcceptedCount -= 1;
            }
            else
            {
                AlertActiveCount -= 1;
            }
            AlertCount -= 1;
            _alerts.Remove(alert);
        }

        /// <summary>Report the change to an event listener</summary>
        /// <param name="propertyName">Property that has been changed</param>
        private void Changed(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
