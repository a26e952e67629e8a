/*
 * Generator-interface calibration workflow: the shared single-module functional-test workflow,
 * titled with the calibration title and given the calibration chapter factory, which it passes to
 * the base unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.Data
{
	public class GeneratorInterfaceCalibrationWorkflow : SingleModuleFunctionalTestBaseWorkflow, IGeneratorInterfaceCalibrationWorkflow
	{
		public override string Name
		{
			get
			{
				return AquariusText.CalibrateGeneratorInterfaceTitle;
			}
		}

		public GeneratorInterfaceCalibrationWorkflow(IGeneratorInterfaceCalibrationTestChapterFactory testChapterFactory)
			: base(testChapterFactory)
		{}
	}
}
