/*
 * Code-behind for the software update view. It opens a file dialog for a single .swu file,
 * starting in the user's Downloads folder, and hands the chosen path to the view model's FileName.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate
{
    /// <summary>
    /// Interaction logic for SwUpdateActivityView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class SwUpdateActivityView
    {
        private string _path = $@"{System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile)}\Downloads";
        public SwUpdateActivityView()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var diagOpenFile = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".swu",
                InitialDirectory = _path,
                Filter = "swu documents (.swu)|*.swu;"
            };
            // ShowDialog returns a nullable bool, and only true (OK) passes the path on;
            // cancelling leaves FileName unchanged. The cast throws if DataContext is not a
            // SwUpdateActivityViewModel.
            bool? result = diagOpenFile.ShowDialog();
            if(result == true)
            {
                var viewModel = (SwUpdateActivityViewModel)DataContext;
                viewModel.FileName = diagOpenFile.FileName;
            }
        }
    }
}
