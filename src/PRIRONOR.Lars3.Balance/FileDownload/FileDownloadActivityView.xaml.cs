/*
 * Code-behind for the file download view; it only loads the XAML-defined components.
 */
namespace PRIRONOR.Lars3.Balance.FileDownload
{
    public partial class FileDownloadActivityView
    {
        public FileDownloadActivityView()
        {
            InitializeComponent();
        }
    }
}
