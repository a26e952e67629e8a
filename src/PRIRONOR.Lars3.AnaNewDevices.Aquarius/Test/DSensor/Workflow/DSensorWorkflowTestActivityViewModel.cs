using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow
{
    /// <summary>
    /// View model of the dSens sensor workflow test; the view is the checklist test view of its base.
    /// </summary>
    public class DSensorWorkflowTestActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public DSensorWorkflowTestActivityViewModel(DSensorWorkflowTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
