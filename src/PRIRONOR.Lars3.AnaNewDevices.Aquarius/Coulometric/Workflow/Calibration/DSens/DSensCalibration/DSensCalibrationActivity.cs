/*
 * Wraps a DSensCalibrationExecutable in the shared single-module functional-test activity base,
 * adding no behaviour of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.DSens.DSensCalibration
{
	public class DSensCalibrationActivity : SingleModuleFunctionalTestBaseActivity
	{
		public DSensCalibrationActivity(DSensCalibrationExecutable executable) : 
			base(executable)
		{ }
	}
}
