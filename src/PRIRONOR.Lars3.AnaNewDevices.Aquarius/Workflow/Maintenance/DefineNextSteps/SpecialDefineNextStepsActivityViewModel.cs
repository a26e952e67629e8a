using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps
{
    /// <summary>
    /// View model of the define-next-steps step after the repeated adjustments.
    /// </summary>
    public class SpecialDefineNextStepsActivityViewModel : DefineNextStepsBaseActivityViewModel
    {
        public SpecialDefineNextStepsActivityViewModel(SpecialDefineNextStepsActivity activity)
            : base(activity)
        {
        }
    }
}
