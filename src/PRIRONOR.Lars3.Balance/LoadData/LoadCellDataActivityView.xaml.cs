/*
 * Code-behind whose browse button opens a single-selection file dialog for .xml and .txt files,
 * starting in a cell data folder under the user's roaming application data, and passes the chosen
 * path to the view model's FileName.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.LoadData
{
    public partial class LoadCellDataActivityView
    {
        string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            @"Vendor\LARS III\Data\CellData");

        public LoadCellDataActivityView()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                InitialDirectory = _path,
                Filter = "XML documents (.xml)|*.xml;*.txt;"
            };

            // ShowDialog returns a nullable bool; only true, a confirmed choice, changes FileName.
            if (openFileDialog.ShowDialog() == true)
            {
                ((LoadCellDataActivityViewModel)DataContext).FileName = openFileDialog.FileName;               
            }
        }

    }
}
