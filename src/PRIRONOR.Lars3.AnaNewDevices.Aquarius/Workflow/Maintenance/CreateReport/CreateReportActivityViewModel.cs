using BaseCreateReportActivityViewModel = PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport.CreateReportActivityViewModel;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.CreateReport
{
    /// <summary>
    /// View model of the maintenance report creation.
    /// </summary>
    public class CreateReportActivityViewModel : BaseCreateReportActivityViewModel
    {
        public CreateReportActivityViewModel(CreateReportActivity activity)
            : base(activity)
        {
        }
    }
}
