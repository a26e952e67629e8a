/*
 * Code-behind that lets the user pick one update file, starting in the Downloads folder of the
 * user profile. It writes the chosen path into the view model's FileName.
 */
using Microsoft.Win32;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Windows;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate
{
    public partial class StartNineFocusSwUpdateActivityView : ActivityView
    {
        private readonly string _path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads";

        public StartNineFocusSwUpdateActivityView()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                InitialDirectory = _path,
                Filter = "mender documents (.raucb)|*.raucb;"
            };

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool. Only an explicit true, meaning a file was
            // confirmed, updates FileName. The cast fails if DataContext is any other type.
            if (result == true)
            {
                ((StartNineFocusSwUpdateActivityViewModel) DataContext).FileName = dialog.FileName;
            }
        }
    }
}
