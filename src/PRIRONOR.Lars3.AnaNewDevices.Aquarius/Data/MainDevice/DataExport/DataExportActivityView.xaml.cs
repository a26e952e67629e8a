/*
 * Code-behind that only loads the XAML layout of the data export view.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport
{
    public partial class DataExportActivityView : ActivityView
    {
        public DataExportActivityView()
        {
            InitializeComponent();
        }
    }
}
