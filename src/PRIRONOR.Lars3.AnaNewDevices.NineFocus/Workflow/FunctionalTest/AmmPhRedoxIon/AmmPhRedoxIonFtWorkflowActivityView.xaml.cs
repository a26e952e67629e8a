/*
 * Code-behind for another WPF user control; its constructor does nothing except call
 * InitializeComponent to load the XAML-defined content.
 */
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using System.Windows.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Workflow.FunctionalTest.AmmPhRedoxIon
{
    public partial class AmmPhRedoxIonFtWorkflowActivityView : UserControl
    {
        public AmmPhRedoxIonFtWorkflowActivityView()
        {
            InitializeComponent();
        }
    }
}
