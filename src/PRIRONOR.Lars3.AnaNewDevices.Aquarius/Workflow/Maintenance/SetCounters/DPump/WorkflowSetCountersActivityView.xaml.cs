/*
 * Code-behind for the DPump set-counters view; it only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters.DPump
{
    public partial class WorkflowSetCountersActivityView : UserControl
    {
        public WorkflowSetCountersActivityView()
        {
            InitializeComponent();
        }
    }
}
