/*
 * Code-behind for the update view: its button opens a single-select file dialog limited to .mender
 * files, starting in the user's Downloads folder, and writes the chosen path into the view model's
 * FileName.
 */
using PRIRONOR.Lars3.Style.Controls;
using Microsoft.Win32;
using System;
using System.Windows;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.StartG5SwUpdate
{
    public partial class StartG5SwUpdateActivityView : ActivityView
    {
        /// <summary>
        /// Built from the user profile folder once per view instance.
        /// </summary>
        private string _path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads";
        public StartG5SwUpdateActivityView()
        {
            this.InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".mender",
                InitialDirectory = _path,
                Filter = "mender documents (.mender)|*.mender;"
            };

            // ShowDialog returns a nullable bool, and GetValueOrDefault treats both false and null
            // as no selection, leaving FileName untouched.
            if (dlg.ShowDialog().GetValueOrDefault())
            {
                ((StartG5SwUpdateActivityViewModel)DataContext).FileName = dlg.FileName;
            }
        }
    }
}
