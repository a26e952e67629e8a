using Microsoft.WindowsAPICodePack.Dialogs;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;

namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// An instance of an ActivityView that is used for the activity that backs up the files of the scale.
    /// </summary>
    public partial class BackupActivityView
    {
        public BackupActivityView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model is cast directly, so this handler assumes the DataContext is always a
        /// BackupActivityViewModel; any other DataContext throws here. Cancelling the dialog
        /// imports nothing.
        /// </summary>
        private void ButtonBrowseImportDirectory_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new CommonOpenFileDialog { IsFolderPicker = true };
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                ((BackupActivityViewModel)DataContext).ImportDirectory(dialog.FileName);
            }
        }
    }
}
