using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.DDrive;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow
{
    /// <summary>
    /// View model of the dDrive workflow test; instructions and view come from its base.
    /// </summary>
    public class DDriveWorkflowTestActivityViewModel : DDriveTestBaseActivityViewModel
    {
        public DDriveWorkflowTestActivityViewModel(DDriveWorkflowTestActivity activity, IMediaManager mediaManager)
            : base(activity, mediaManager)
        {
        }
    }
}
