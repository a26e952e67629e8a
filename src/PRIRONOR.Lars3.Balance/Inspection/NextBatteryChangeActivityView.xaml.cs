/*
 * Links a preset combo box to the view model's NewBatteryChangeDate. Indices 0 and 1 write today
 * plus five or four years and remember that value, while any other index leaves the date alone.
 * When the view model reports a date that differs from the remembered preset, for example one set
 * by other means, the combo box moves to index 2.
 */
namespace PRIRONOR.Lars3.Balance.Inspection
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public partial class NextBatteryChangeActivityView
    {
        private NextBatteryChangeActivityViewModel _viewModel;
        private DateTime _lastPickerDate;

        public NextBatteryChangeActivityView()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.NextBatteryChangeActivityView_DataContextChanged;
        }

        private void NextBatteryChangeActivityView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this._viewModel = (NextBatteryChangeActivityViewModel)this.DataContext;
            this._viewModel.PropertyChanged += this.ViewModel_PropertyChanged;
            // Resets the preset choice to index 0 each time a new data context arrives.
            this.ComboBox.SelectedIndex = 0;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change triggers this comparison, not only a change of the date.
            if (this._viewModel.NewBatteryChangeDate != this._lastPickerDate)
            {
                this.ComboBox.SelectedIndex = 2;
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = (ComboBox)sender;
            switch (combo.SelectedIndex)
            {
                case 0:
                    this._lastPickerDate = DateTime.Today.AddYears(5);
                    break;

                case 1:
                    this._lastPickerDate = DateTime.Today.AddYears(4);
                    break;

                default:
                    return;
            }

            this._viewModel.NewBatteryChangeDate = this._lastPickerDate;
        }
    }
}
