/*
 * Code-behind that loads the XAML layout; the base type comes from XAML.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow
{
    public partial class BuretteWorkflowTestActivityView
    {
        public BuretteWorkflowTestActivityView()
        {
            InitializeComponent();
        }
    }
}
