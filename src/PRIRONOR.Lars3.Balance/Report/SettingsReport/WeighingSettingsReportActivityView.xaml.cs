/*
 * The code-behind for the report view, which only loads its XAML.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.Balance.Report.SettingsReport
{
    /// <summary>
    /// Interaction logic for WeighingSettingsReportActivityView.xaml
    /// </summary>
    public partial class WeighingSettingsReportActivityView : UserControl
    {
        public WeighingSettingsReportActivityView()
        {
            InitializeComponent();
        }
    }
}
