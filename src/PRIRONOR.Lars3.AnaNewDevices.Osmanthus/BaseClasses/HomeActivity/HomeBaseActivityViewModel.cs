using System;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.HomeActivity
{
    /// <summary>
    /// View model of the HomeBaseActivityView: the connection state and the component status and
    /// statistics the home activity read from the instrument (the status values are shown through
    /// the view's IntToStatusStringConverter).
    /// </summary>
    public class HomeBaseActivityViewModel : ObservableObject, IViewModel
    {
        private readonly HomeBaseActivity _activity;

        public HomeBaseActivityViewModel(HomeBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            // Every update of the activity may change the whole content shown.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        public string Name => _activity.Name;

        public HomeBaseActivity Activity => _activity;

        public bool IsConnected => _activity.IsConnected;

        public bool IsUpdated => _activity.IsUpdated;

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
        }
    }
}
