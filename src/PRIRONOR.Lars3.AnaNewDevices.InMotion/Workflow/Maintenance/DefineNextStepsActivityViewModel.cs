using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    /// <summary>
    /// View model of the next steps after the inspection.
    /// </summary>
    public class DefineNextStepsActivityViewModel : DefineNextStepsBaseActivityViewModel
    {
        public DefineNextStepsActivityViewModel(DefineNextStepsActivity activity)
            : base(activity)
        {
        }
    }

    /// <summary>
    /// View model of the next steps after the tests and adjustments.
    /// </summary>
    public class SpecialDefineNextStepsActivityViewModel : DefineNextStepsBaseActivityViewModel
    {
        public SpecialDefineNextStepsActivityViewModel(SpecialDefineNextStepsActivity activity)
            : base(activity)
        {
        }
    }
}
