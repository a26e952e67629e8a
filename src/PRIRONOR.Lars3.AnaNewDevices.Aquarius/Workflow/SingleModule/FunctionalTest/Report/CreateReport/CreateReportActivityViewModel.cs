using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.CreateReport
{
    /// <summary>
    /// View model of the single-module functional tests report creation.
    /// </summary>
    public class CreateReportActivityViewModel : CreateReportBaseActivityViewModel
    {
        protected override string WaitForCreationInstructionText => AquariusText.ClickNextToCreateTheReport;

        public CreateReportActivityViewModel(CreateReportActivity activity)
            : base(activity)
        {
        }
    }
}
