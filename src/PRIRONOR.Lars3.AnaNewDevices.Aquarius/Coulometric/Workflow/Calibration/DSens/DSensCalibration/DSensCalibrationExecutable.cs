using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration
{
    /// <summary>
    /// The dSens calibration of a coulometric titrator as a workflow with its dashboard.
    /// </summary>
    public class DSensCalibrationExecutable : SingleModuleFunctionalTestBaseExecutable
    {
        private readonly IActivity _activity;

        public override string Name => AquariusText.CalibrateDSensTitle;

        protected override IActivity WorkflowActivity => _activity;

        public DSensCalibrationExecutable(IDSensCalibrationWorkflowCollection workflowCollection, IAquariusCustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
            : base(workflowCollection, customerReportFileHandler, recordService)
        {
            _activity = new DSensCalibrationActivity(this);
        }
    }
}
