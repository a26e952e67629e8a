/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent, which loads
 * the control's XAML-defined content.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmCond
{
    public partial class AmmCondFtWorkflowActivityView : UserControl
    {
        public AmmCondFtWorkflowActivityView()
        {
            InitializeComponent();
        }
    }
}
