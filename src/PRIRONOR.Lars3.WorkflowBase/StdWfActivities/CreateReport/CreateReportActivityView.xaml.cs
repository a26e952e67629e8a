/*
 * Keeps a combo box of next-service presets in step with the view model's NextServiceDate. Picking
 * index 1, 2 or 3 writes a month-end date one year, six months or three months ahead. Any other
 * change to that date returns the combo box to index 0.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport
{
	public partial class CreateReportActivityView : ActivityView
	{
		/// <summary>
		/// Last date the combo box wrote. It lets the property-change handler tell its own write
		/// from an outside one, which would otherwise reset the selection right after a pick.
		/// </summary>
		private DateTime _lastPickerSetNextServiceDate;
		private CreateReportActivityViewModel _viewModel;

		public CreateReportActivityView()
		{
			InitializeComponent();
			DataContextChanged += CreateReportActivityView_DataContextChanged;
			// Index 0 falls to the default branch of the selection handler, so this runs before a
			// view model is attached without touching _viewModel.
			ComboBox.SelectedIndex = 0;
		}

		private void CreateReportActivityView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= ViewModel_PropertyChanged;
			}

			_viewModel = DataContext as CreateReportActivityViewModel;

			if (_viewModel != null)
			{
				_viewModel.PropertyChanged += ViewModel_PropertyChanged;
			}
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			DateTime viewModelNextServiceDate = _viewModel.NextServiceDate;

			if (!viewModelNextServiceDate.Equals(_lastPickerSetNextServiceDate) && viewModelNextServiceDate != DateTime.MinValue)
			{
				ComboBox.SelectedIndex = 0;
			}
		}

		private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			DateTime dateTime;
			switch (((ComboBox)sender).SelectedIndex)
			{
				case 1:
					dateTime = DateTime.Today.AddYears(1);
					break;
				case 2:
					dateTime = DateTime.Today.AddMonths(6);
					break;
				case 3:
					dateTime = DateTime.Today.AddMonths(3);
					break;
				default:
					return;
			}

			int daysInMonth = DateTime.DaysInMonth(dateTime.Year, dateTime.Month);
			// Snaps the target to the last day of its month, e.g. a target in a 30-day month
			// becomes day 30 of that month.
			_lastPickerSetNextServiceDate = new DateTime(dateTime.Year, dateTime.Month, daysInMonth);
			_viewModel.NextServiceDate = _lastPickerSetNextServiceDate;
		}
	}
}
