using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// View model of the define-next-steps step after the as-found tests.
    /// </summary>
    public class DefineNextStepsActivityViewModel : DefineNextStepsBaseActivityViewModel
    {
        public DefineNextStepsActivityViewModel(DefineNextStepsActivity activity)
            : base(activity)
        {
        }
    }
}
