/*
 * Module-definition step of the generator-electrode functional test: the shared define-modules
 * base activity, plus a SelectedModuleType property that notifies bindings only when its value
 * actually changes.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules
{
	public class DefineModulesActivity : DefineModulesBaseActivity
	{
		private ModuleType _selectedModuleType;
		public ModuleType SelectedModuleType
		{
			get
			{
				return _selectedModuleType;
			}
			set
			{
				// Equal values return early, so setting GeneratorElectrode twice in a row raises
				// PropertyChanged once.
				if (value == _selectedModuleType) 
					return;

				_selectedModuleType = value;
				RaisePropertyChanged("SelectedModuleType");
			}
		}

		public DefineModulesActivity(IGeneratorElectrodeFunctionalTestSystemOverview systemOverview,  ICore core, IRecordService recordService) 
			: base (systemOverview, core, recordService)
		{}
	}
}
