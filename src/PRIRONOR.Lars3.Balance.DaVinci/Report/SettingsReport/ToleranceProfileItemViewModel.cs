/*
 * Extends the settings-item row view model with two flags, ShowAsFound3 and ShowAsLeft3. Their
 * setters store the value and raise PropertyChanged on every assignment, even when the value does
 * not change.
 */
using PRIRONOR.Lars3.Balance.Report.SettingsReport;

namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    public class ToleranceProfileItemViewModel : SettingsItemViewModel
    {
        private bool _showAsFound3;
        private bool _showAsLeft3;


        public ToleranceProfileItemViewModel(SettingsItem settingsItem, SettingsReportActivityViewModel activityViewModel) 
            : base(settingsItem, activityViewModel)
        {
        }

        public bool ShowAsFound3
        {
            get { return _showAsFound3; }
            set
            {
                _showAsFound3 = value;
                RaisePropertyChanged("ShowAsFound3");
            }
        }

        public bool ShowAsLeft3
        {
            get { return _showAsLeft3; }
            set
            {
                _showAsLeft3 = value;
                RaisePropertyChanged("ShowAsLeft3");
            }
        }

    }
}
