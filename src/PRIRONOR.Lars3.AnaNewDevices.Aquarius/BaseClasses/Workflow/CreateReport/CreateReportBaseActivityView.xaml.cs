/*
 * Code-behind for the report creation view; the constructor only calls InitializeComponent to
 * build the layout declared in XAML.
 */
using PRIRONOR.Lars3.Style.Controls;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport
{
    /// <summary>
    /// Interaction logic for CreateReportBaseActivityView.xaml
    /// </summary>
    public partial class CreateReportBaseActivityView : ActivityView
    {
        public CreateReportBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
