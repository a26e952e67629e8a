/*
 * Read-only view model over HomeActivity in which each property passes through the activity's
 * current value. Any PropertyChanged from the activity, whatever its property name, makes this
 * object raise change notifications for all of its own properties. That is why properties named
 * differently here, such as TdNr and SerialNr, still refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace PRIRONOR.Lars3.Balance.IndustryBalances
{
    public class HomeActivityViewModel : 
        ObservableObject, IViewModel
    {   
        readonly HomeActivity _activity;
        
        public string Name
        {
            get 
            {
                return _activity.Name;
            }
        }

        public string InstrumentType
        {
            get
            {
                return _activity.InstrumentType;
            }
        }

        public string SwVersion
        {
            get
            {
                return _activity.SwVersion;
            }
        }

        public string TdNr
        {
            get
            {
                return _activity.Tdnr;
            }
        }

        public string SerialNr
        {
            get
            {
                return _activity.SerialNumber;
            }
        }

        public HomeActivityViewModel(HomeActivity activity)
        {
            // A null activity is rejected here because every getter and the event subscription
            // dereference it.
            if (activity == null)
            {
                throw new ArgumentNullException("activity");
            }

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
        } 
    }
}
