/*
 * View model for the generator-electrode functional test; it adds nothing, so the base view
 * model's Instruction and behaviour apply unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest
{
	public class GeneratorElectrodeFunctionalTestActivityViewModel : SingleModuleFunctionalTestBaseActivityViewModel
	{
		public GeneratorElectrodeFunctionalTestActivityViewModel(GeneratorElectrodeFunctionalTestActivity activity) : 
			base (activity)
		{}
	}
}
