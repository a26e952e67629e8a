/*
 * Code-behind for the service date view. It tracks the view model held in its DataContext and
 * offers a combo box of presets that set the view model's next service date to the end of the
 * month one year, six months or three months ahead. Entry 0 means the date is left as it is.
 * Whenever the view model reports a next date that the picker did not set, the combo box goes back
 * to entry 0.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prism.Commands;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// Interaction logic for ServiceDateActivityView.xaml
    /// </summary>
    public partial class ServiceDateActivityView : ActivityView
    {

        /// <summary>
        /// Kept so its PropertyChanged handler can be detached when the DataContext is replaced.
        /// </summary>
        private ServiceDateActivityViewModel _viewModel;
        /// <summary>
        /// Last date the picker itself assigned; a view model date that differs from it was changed
        /// elsewhere.
        /// </summary>
        private System.DateTime _lastPickerSetNextServiceDate;
        

        public ServiceDateActivityView()
        {
            InitializeComponent();
            DataContextChanged += ServiceDateActivityView_DataContextChanged;
            // If this raises the selection handler, index 0 takes its default case and returns
            // before _viewModel, still null here, is used.
            ComboBox.SelectedIndex = 0;
        }

        private void ServiceDateActivityView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Detaching from the old view model stops it from resetting this view's combo box.
                _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            // A DataContext of any other type leaves _viewModel null with no handler attached.
            _viewModel = DataContext as ServiceDateActivityViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on every property change, not only NextServiceDate. Comparing against the
            // picker's last value resets the combo box only when the date came from somewhere
            // else.
            if (_viewModel.NextServiceDate != _lastPickerSetNextServiceDate)
            {
                ComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Called when selection has changed. Updates the proposed next date and sets it on the viewmodel.
        /// </summary>
        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedComboElement = (ComboBox)sender;
            var nextServiceDate = new System.DateTime();
            switch (selectedComboElement.SelectedIndex)
            {
                // Index 0, and any index outside 1 to 3 such as -1 for no selection, leaves the
                // date alone.
                default:
                    // next service date not changed
                    return;
                case 1:
                    nextServiceDate = System.DateTime.Today.AddYears(1);
                    break;
                case 2:
                    nextServiceDate = System.DateTime.Today.AddMonths(6);
                    break;
                case 3:
                    nextServiceDate = System.DateTime.Today.AddMonths(3);
                    break;
            }

            // Each preset moves to the last day of its month. From a 31st, AddMonths(6) into a
            // 30-day month clamps to day 30 and DaysInMonth keeps 30; from a 5th it moves to day
            // 30 or 31.
            var lastDay = System.DateTime.DaysInMonth(nextServiceDate.Year, nextServiceDate.Month);
            // Stored before the assignment, so any notification the assignment triggers finds the
            // dates equal and does not reset the combo box.
            _lastPickerSetNextServiceDate = new System.DateTime(nextServiceDate.Year, nextServiceDate.Month, lastDay);
            _viewModel.NextServiceDate = _lastPickerSetNextServiceDate;
        }
    }
}
