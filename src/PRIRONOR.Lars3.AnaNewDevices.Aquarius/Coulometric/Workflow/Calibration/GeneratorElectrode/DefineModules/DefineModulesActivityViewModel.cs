/*
 * View model for the calibration's module-definition step: it keeps all behaviour of the shared
 * define-modules view model and only supplies the calibration-specific instruction text that the
 * base displays.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules
{
	public class DefineModulesActivityViewModel : DefineModulesBaseActivityViewModel
	{
		protected override string InstructionText
		{
			get
			{
				return AquariusText.CalibrationDefineModulesInstruction;
			}
		}

		public DefineModulesActivityViewModel(DefineModulesActivity activity) : 
			base (activity)
		{}
	}
}
