using PRIRONOR.Lars3.Style.Controls;
using Prism.Logging;
using System;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    /// <summary>
    /// Interaction logic for ServiceDateActivityView.xaml
    /// </summary>
    public partial class ServiceDateActivityView : ActivityView
    {
        /// <summary>
        /// Reference to the viewmodel
        /// </summary>
        ServiceDateActivityViewModel _viewModel;

        /// <summary>
        /// Date set when last time changing the selection box scheduling the service
        /// </summary>
        DateTime _lastPickerSetNextServiceDate;

        public ServiceDateActivityView()
        {
            InitializeComponent();
            DataContextChanged += ServiceDateActivityView_DataContextChanged;
            // Index 0 means no preset, so the selection handler leaves the next date untouched.
            this.ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Register for property changed event from viewmodel
        /// </summary>
        private void ServiceDateActivityView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            _viewModel = DataContext as ServiceDateActivityViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A date that differs from the last preset came from the calendar, so the combo box
            // goes back to "no preset" to avoid showing a stale choice.
            if (_viewModel.NextServiceDate != _lastPickerSetNextServiceDate)
            {
                // switches back calendar link when date switched by calendar control
                this.ComboBox.SelectedIndex = 0;
            }
        }

        private void Selector_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DateTime date;
            switch (((ComboBox)sender).SelectedIndex)
            {
                // Index 0 and any unknown index keep the current date.
                default:
                    return;
                case 1:                    
                    date = DateTime.Today.AddYears(1);
                    break;
                case 2:
                    date = DateTime.Today.AddMonths(6);
                    break;
                case 3:
                    date = DateTime.Today.AddMonths(3);
                    break;
            }
            // when adding one year we want to be sure to always reach the last day of the same month
            var daysInMonth = DateTime.DaysInMonth(date.Year, date.Month);
            // Remembered before assigning so the property change caused by the next line is
            // recognised as coming from the combo box and does not reset it.
            _lastPickerSetNextServiceDate = new DateTime(date.Year, date.Month, daysInMonth);
            // Goes through the view model, so a date not after the last service date is reported
            // as a validation error there.
            _viewModel.NextServiceDate = _lastPickerSetNextServiceDate;
        }
    }
}
