/*
 * Activity for the generator-electrode functional test; it binds a
 * GeneratorElectrodeFunctionalTestExecutable to the shared single-module functional-test activity
 * base without adding members.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest
{
	public class GeneratorElectrodeFunctionalTestActivity : SingleModuleFunctionalTestBaseActivity
	{
		public GeneratorElectrodeFunctionalTestActivity(GeneratorElectrodeFunctionalTestExecutable executable) : 
			base (executable)
		{}
	}
}
