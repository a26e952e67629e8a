using System;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// View model of the settings reports that read their values from files the balance exported:
    /// the chosen as-found and as-left files go to the activity, which reads them at once; a file
    /// it refuses shows as an error of the file name.
    /// </summary>
    public class BalanceSettingsReportActivityViewModel : SettingsReportActivityViewModel
    {
        public BalanceSettingsReportActivityViewModel(SettingsReportActivity activity, IMediaManager mediaManager, IEventNotifier eventNotifier)
            : base(activity, mediaManager, eventNotifier)
        {
        }

        public string AsFoundFileName
        {
            get { return Activity.AsFoundFileName; }
            set { SetFileName(nameof(AsFoundFileName), () => Activity.AsFoundFileName = value); }
        }

        public string AsLeftFileName
        {
            get { return Activity.AsLeftFileName; }
            set { SetFileName(nameof(AsLeftFileName), () => Activity.AsLeftFileName = value); }
        }

        private void SetFileName(string propertyName, Action setOnActivity)
        {
            try
            {
                setOnActivity();
                ClearError(propertyName);
            }
            catch (ArgumentException exception)
            {
                SetError(propertyName, exception.Message);
            }

            RaisePropertyChanged(propertyName);
            ProceedCommand.RaiseCanExecuteChanged();
        }
    }
}
