/*
 * Code-behind for the closing steps view; its constructor only builds the layout declared in XAML
 * through InitializeComponent.
 */
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    /// <summary>
    /// Interaction logic for ClosingStepsBaseActivityView.xaml
    /// </summary>
    public partial class ClosingStepsBaseActivityView : ActivityView
    {
        public ClosingStepsBaseActivityView()
        {
            InitializeComponent();
        }
    }
}
