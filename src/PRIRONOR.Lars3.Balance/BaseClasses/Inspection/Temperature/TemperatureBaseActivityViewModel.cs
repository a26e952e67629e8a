using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection.Temperature
{
    /// <summary>
    /// Shows the load cell temperature and its drift while the activity reads them; Finish closes
    /// the activity.
    /// </summary>
    public class TemperatureBaseActivityViewModel : ObservableObject, IViewModel
    {
        private readonly TemperatureBaseActivity _activity;

        public TemperatureBaseActivityViewModel(TemperatureBaseActivity activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }

            _activity = activity;
            _activity.PropertyChanged += _activity_PropertyChanged;
            FinishCommand = new DelegateCommand(_activity.Finish);
        }

        public string Name => _activity.Name;

        public DelegateCommand FinishCommand { get; }

        /// <summary>
        /// The temperature in °C with two decimals, or the not available text.
        /// </summary>
        public string Temperature => _activity.TemperatureOne.HasValue ? $"{_activity.TemperatureOne:0.00} °C" : Text.NA;

        /// <summary>
        /// The drift in °C per minute with three decimals, or the not available text.
        /// </summary>
        public string Drift => _activity.Drift.HasValue ? $"{_activity.Drift:0.000} °C/min" : Text.NA;

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TemperatureBaseActivity.TemperatureOne))
            {
                RaisePropertyChanged(nameof(Temperature));
            }
            else if (e.PropertyName == nameof(TemperatureBaseActivity.Drift))
            {
                RaisePropertyChanged(nameof(Drift));
            }
        }
    }
}
