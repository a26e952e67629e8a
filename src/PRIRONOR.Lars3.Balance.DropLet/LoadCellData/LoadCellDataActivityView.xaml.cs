/*
 * Code-behind for the load cell data view. Its button opens a single-file dialog that starts in
 * the CellData folder under the user's application data, and the chosen path goes to the view
 * model's FileName.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.LoadCellData
{
  public partial class LoadCellDataActivityView : ActivityView, IComponentConnector
  {
    private string _path = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData) , "Contoso Labs\\LARS III\\Data\\CellData");

    public LoadCellDataActivityView()
    {
      InitializeComponent();
    }

    private void ButtonBase_OnClick( object sender, RoutedEventArgs e)
    {
      var fileDialog = new Microsoft.Win32.OpenFileDialog()
      {
        Multiselect = false,
        DefaultExt = ".xml",
        InitialDirectory = _path,
        Filter = "XML documents (.xml)|*.xml;*.txt;"
      };

      // ShowDialog returns bool?, so cancel or null leaves FileName unchanged. The cast throws if
      // DataContext is not a LoadCellDataActivityViewModel.
      if ( fileDialog.ShowDialog() == true)
      {
        ((LoadCellDataActivityViewModel) DataContext).FileName = fileDialog.FileName;
      }
    }
  }
}
