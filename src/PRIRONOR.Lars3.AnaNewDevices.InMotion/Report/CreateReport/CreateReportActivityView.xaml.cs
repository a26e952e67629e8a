/*
 * Code-behind that links a quick-pick combo box to the view model's NextServiceDate. Choosing
 * entry 1, 2 or 3 sets a date 12, 6 or 3 months ahead. Any later view model change that leaves a
 * different, parsable date puts the combo box back on entry 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport {
  /// <summary>
  /// Interaction logic for CreateReportActivityView.xaml
  /// </summary>
  public partial class CreateReportActivityView {
    public CreateReportActivityView() {
      InitializeComponent();
      DataContextChanged += CreateReportActivityView_DataContextChanged;
      // Index 0 takes the default branch of Selector_OnSelectionChanged, which returns before
      // touching _viewModel, still null at this point.
      ComboBox.SelectedIndex = 0;
    }

    private void CreateReportActivityView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
      // Unsubscribing from the previous view model stops notifications from a context that is no
      // longer shown.
      if(_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
      _viewModel = DataContext as CreateReportActivityViewModel;
      if(_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
      DateTime dateValue;
      // TryParse uses the current culture; a failed parse leaves MinValue, which the check below
      // ignores.
      DateTime.TryParse(_viewModel.NextServiceDate, out dateValue);
      if(dateValue != _lastPickerSetNextServiceDate && dateValue != DateTime.MinValue) ComboBox.SelectedIndex = 0; //To select Select date when changing the picker or creating an entry
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e) {
      var timeIncrease = 0;
      switch(((ComboBox)sender).SelectedIndex) {
        default: return;
        case 1:
          timeIncrease = 12; // 12 months => 1 Year
          break;
        case 2:
          timeIncrease = 6; // 6 months
          break;
        case 3:
          timeIncrease = 3; // 3 months
          break;
      }
      var nextServiceDate = DateTime.Today.AddMonths(timeIncrease);
      var daysInMonth = DateTime.DaysInMonth(nextServiceDate.Year, nextServiceDate.Month);
      // Example: with three months chosen and a target month of 30 days, the date becomes day 30
      // of that month.
      _lastPickerSetNextServiceDate = new DateTime(nextServiceDate.Year, nextServiceDate.Month, daysInMonth); // DatePicker does not allow individual day of month
      _viewModel.NextServiceDate = _lastPickerSetNextServiceDate.ToString("yyyy-MM-dd");
    }

    private DateTime _lastPickerSetNextServiceDate;
    private CreateReportActivityViewModel _viewModel;
  }
}
