/*
 * View model for the generator-interface calibration step: the shared single-module
 * functional-test view model, with the instruction replaced by the calibration-specific text.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration
{
	public class GeneratorInterfaceCalibrationActivityViewModel : SingleModuleFunctionalTestBaseActivityViewModel
	{
		public override Instruction Instruction
		{
			get
			{
				// A new Instruction is built on every read, wrapping the current calibration
				// instruction text, so no instance is shared between reads.
				return new Instruction(AquariusText.GeneratorInterfaceCalibrationWorkflowInstruction);
			}
		}

		public GeneratorInterfaceCalibrationActivityViewModel(GeneratorInterfaceCalibrationActivity activity) : 
			base (activity)
		{}
	}
}
