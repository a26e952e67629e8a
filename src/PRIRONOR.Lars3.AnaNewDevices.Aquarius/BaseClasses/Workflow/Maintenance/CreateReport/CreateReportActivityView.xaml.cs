/*
 * WPF user control code-behind whose constructor only loads the XAML-defined layout through
 * InitializeComponent; it holds no logic.
 */
using System.Windows.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport
{
    public partial class CreateReportActivityView : UserControl
    {
        public CreateReportActivityView()
        {
            InitializeComponent();
        }
    }
}
