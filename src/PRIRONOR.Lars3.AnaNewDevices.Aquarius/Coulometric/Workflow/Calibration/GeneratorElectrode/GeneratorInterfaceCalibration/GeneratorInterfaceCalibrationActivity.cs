/*
 * Activity for the generator-interface calibration step; it binds a
 * GeneratorInterfaceCalibrationExecutable to the shared single-module functional-test activity
 * base without adding members.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration
{
	public class GeneratorInterfaceCalibrationActivity : SingleModuleFunctionalTestBaseActivity
	{
		public GeneratorInterfaceCalibrationActivity(GeneratorInterfaceCalibrationExecutable executable) : 
			base(executable)
		{ }
	}
}
