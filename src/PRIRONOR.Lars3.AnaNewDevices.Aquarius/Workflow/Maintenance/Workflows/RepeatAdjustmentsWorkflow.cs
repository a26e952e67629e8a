/*
 * Passes its three chapter factories and its customer report file handler straight to
 * RepeatAdjustmentsBaseWorkflow, so all of its behaviour comes from that base. It adds nothing
 * apart from implementing IRepeatAdjustmentsWorkflow.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    // ReSharper disable once UnusedMember.Global
    // ReSharper disable once ClassNeverInstantiated.Global
    public class RepeatAdjustmentsWorkflow : RepeatAdjustmentsBaseWorkflow,
        IRepeatAdjustmentsWorkflow
    {
        public RepeatAdjustmentsWorkflow(IAdjustmentsTestChapterFactory adjustmentsChapterFactory,
            IFunctionalTestsAfterAdjustmentsTestChapterFactory testChapterFactory,
            ISpecialDefineNextStepsTestChapterFactory nextStepsChapterFactory,
            IAquariusCustomerReportFileHandler customerReportFileHandler)
            : base(adjustmentsChapterFactory, testChapterFactory, nextStepsChapterFactory, customerReportFileHandler)
        {
        }
    }
}
