/*
 * Module-definition step for the generator-interface calibration, which reuses the functional
 * test's generator-electrode system overview and hands it, the core and the record service
 * unchanged to the shared define-modules base activity.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules
{
	public class DefineModulesActivity : DefineModulesBaseActivity
	{
		public DefineModulesActivity(IGeneratorElectrodeFunctionalTestSystemOverview systemOverview,  ICore core, IRecordService recordService) 
			: base (systemOverview, core, recordService)
		{}
	}
}
