using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest
{
    /// <summary>
    /// Executable of a single-module test or calibration: its workflow collection runs on the
    /// dashboard the derived executable builds (<see cref="AquariusReportBaseExecutable.WorkflowActivity"/>).
    /// The interim report file is of the functional-test kind and is discarded when the dashboard
    /// completes; the test and calibration activities keep their own service records.
    /// </summary>
    public abstract class SingleModuleFunctionalTestBaseExecutable : AquariusReportBaseExecutable
    {
        protected SingleModuleFunctionalTestBaseExecutable(IAquariusBaseWorkflowCollection workflowCollection,
            ICustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
            : base(workflowCollection, customerReportFileHandler, recordService)
        {
        }

        protected override TypeOfReport TypeOfReport => TypeOfReport.FunctionalTest;
    }
}
