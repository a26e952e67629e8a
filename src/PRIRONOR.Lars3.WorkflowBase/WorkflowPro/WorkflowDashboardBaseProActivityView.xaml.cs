/*
 * Code-behind for an ActivityView-based WPF view whose constructor only loads its XAML markup.
 */
using PRIRONOR.Lars3.Style;
using System.Windows;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    public partial class WorkflowDashboardBaseProActivityView : PRIRONOR.Lars3.Style.Controls.ActivityView
    {
        public WorkflowDashboardBaseProActivityView()
        {
            InitializeComponent();
        }
    }
}
