/*
 * View model for the functional test's module-definition step: it keeps all behaviour of the
 * shared define-modules view model and only supplies the single-module functional-test instruction
 * text.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules
{
	public class DefineModulesActivityViewModel : DefineModulesBaseActivityViewModel
	{
		protected override string InstructionText
		{
			get
			{
				return AquariusText.SingleModuleFunctionalTestDefineModulesInstruction;
			}
		}

		public DefineModulesActivityViewModel(DefineModulesActivity activity) : 
			base (activity)
		{}
	}
}
