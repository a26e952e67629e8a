/*
 * Reuses the base report view model unchanged, except that the waiting instruction is replaced by
 * the AquariusText.ClickNextToCreateTheReport string.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance.CreateReport
{
    public abstract class CreateReportActivityViewModel : CreateReportBaseActivityViewModel
    {
        protected override string WaitForCreationInstructionText => AquariusText.ClickNextToCreateTheReport;

        public CreateReportActivityViewModel(CreateReportActivity activity) : base(activity)
        {
        }
    }
}
