using System;
using System.ComponentModel;

namespace PRIRONOR.Lars3.Ana.pHMeter.Home
{
    /// <summary>
    /// Start screen of the pH meter: the connection state and what the home activity read from the
    /// instrument.
    /// </summary>
    public class HomeActivityViewModel : ObservableObject, IViewModel
    {
        /// <summary>
        /// The corresponding activity
        /// </summary>
        private readonly HomeActivity _activity;

        public HomeActivityViewModel(HomeActivity activity)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));

            _activity = activity;
            // Every update of the activity may change the whole content shown.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public string Name
        {
            get { return _activity.Name; }
        }

        public bool IsConnected
        {
            get { return _activity.IsConnected; }
        }

        public bool IsUpdated
        {
            get { return _activity.IsUpdated; }
        }

        public IpHMeterDevice Device
        {
            get { return _activity.Device; }
        }

        public bool HasNextServiceDate
        {
            get { return _activity.HasNextServiceDate; }
        }

        public string ServiceTechnician
        {
            get { return _activity.ServiceTechnician; }
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
        }
    }
}
