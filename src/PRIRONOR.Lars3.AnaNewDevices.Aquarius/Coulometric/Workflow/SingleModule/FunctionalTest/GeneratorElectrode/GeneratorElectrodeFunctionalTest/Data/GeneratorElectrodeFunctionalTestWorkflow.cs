/*
 * Generator-electrode functional-test workflow: the shared single-module functional-test workflow,
 * titled with the generator-electrode title and given its chapter factory, which it passes to the
 * base unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.Data
{
	public class GeneratorElectrodeFunctionalTestWorkflow : SingleModuleFunctionalTestBaseWorkflow, IGeneratorElectrodeFunctionalTestWorkflow
	{
		public override string Name
		{
			get
			{
				return AquariusText.GeneratorElectrodeTitle;
			}
		}

		public GeneratorElectrodeFunctionalTestWorkflow(IGeneratorElectrodeTestChapterFactory testChapterFactory)
			: base(testChapterFactory)
		{}
	}
}
