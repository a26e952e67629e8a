using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.MainDevice.Workflow
{
    /// <summary>
    /// View model of the titrator (main device) workflow test; the view is the checklist test view of its base.
    /// </summary>
    public class MainDeviceWorkflowTestActivityViewModel : ChecklistTestBaseActivityViewModel
    {
        protected override string ChecklistServiceManualNumber => "ServiceManual";

        public MainDeviceWorkflowTestActivityViewModel(MainDeviceWorkflowTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
