/*
 * Code-behind for the settings-report view: a button opens a file dialog limited to one XML file,
 * and the chosen path is handed to the view model held in DataContext as its as-found file name.
 */
using PRIRONOR.Lars3.Balance.Properties;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;

namespace PRIRONOR.Lars3.Balance.DaVinci.Report.SettingsReport
{
    /// <summary>
    /// Interaction logic for DaVinciBalanceSettingsReportActivityView.xaml
    /// </summary>
    public partial class DaVinciBalanceSettingsReportActivityView
    {
        public DaVinciBalanceSettingsReportActivityView()
        {
            InitializeComponent();
        }

        private void ButtonBrowseAsFound_OnClick(object sender, RoutedEventArgs e)
        {
            // Multiselect is off, so FileName holds exactly one path; the filter lists only .xml
            // files.
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                Filter = "XML documents (.xml)|*.xml"
            };

            // ShowDialog returns a nullable bool, and GetValueOrDefault turns null into false, so
            // cancelling or closing the dialog leaves the view model untouched. The cast below
            // throws InvalidCastException if DataContext is any other type.
            if (!openFileDialog.ShowDialog().GetValueOrDefault())
            {
                return;
            }

            ((DaVinciBalanceSettingsReportActivityViewModel) DataContext).AsFoundFileName = openFileDialog.FileName;
        }
    }
}
