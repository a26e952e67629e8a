/*
 * Code-behind for the checkweigher connector activity view, whose browse button lets the user pick
 * a local folder through a folder picker.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using PRIRONOR.Lars3.Checkweigher.DeviceData;
using PRIRONOR.Lars3.Checkweigher.Communication;
using PRIRONOR.Lars3.Checkweigher.Properties;
using Newtonsoft.Json;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Interaction logic for CheckweigherConnectorActivityView.xaml
    /// </summary>
    public partial class CheckweigherConnectorActivityView : ActivityView
    {
        public CheckweigherConnectorActivityView()
        {
            InitializeComponent();
        }

        private void ButtonBrowse_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            };
            var result = dialog.ShowDialog();
            // Only a confirmed choice is stored. The chosen folder goes to the view model's
            // LocalFilePath, so DataContext must be a CheckweigherConnectorActivityViewModel.
            if (result == CommonFileDialogResult.Ok)
            {
                ((CheckweigherConnectorActivityViewModel)DataContext).LocalFilePath = dialog.FileName;
            }
        }
    }
}
