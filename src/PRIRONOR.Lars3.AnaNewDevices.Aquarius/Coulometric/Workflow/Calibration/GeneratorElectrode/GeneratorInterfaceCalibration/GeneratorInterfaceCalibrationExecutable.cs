/*
 * Executable for the generator-interface calibration: the shared single-module functional-test
 * executable, given the calibration workflow collection, report file handler and record service,
 * plus an activity it creates for itself and exposes through WorkflowActivity.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportFileHandler;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration
{
	public class GeneratorInterfaceCalibrationExecutable : SingleModuleFunctionalTestBaseExecutable
	{
		/// <summary>
		/// Set once in the constructor and returned unchanged by WorkflowActivity.
		/// </summary>
		private readonly IActivity _activity;

		public override string Name
		{
			get
			{
				return AquariusText.CalibrateGeneratorInterface;
			}
		}

		protected override IActivity WorkflowActivity
		{
			get
			{
				return _activity;
			}
		}

		public GeneratorInterfaceCalibrationExecutable(IGeneratorInterfaceCalibrationWorkflowCollection workflowCollection, IAquariusCustomerReportFileHandler customerReportFileHandler, IRecordService recordService)
			: base (workflowCollection, customerReportFileHandler, recordService)
		{
			// The activity is handed this executable, so the two reference each other; the
			// assignment runs only after the base constructor has finished.
			_activity = new GeneratorInterfaceCalibrationActivity(this);
		}
	}
}
