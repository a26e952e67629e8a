/*
 * Code-behind for the DDrive set-counters view; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.DDrive
{
    public partial class WorkflowSetCountersActivityView : UserControl
    {
        public WorkflowSetCountersActivityView()
        {
            InitializeComponent();
        }
    }
}
