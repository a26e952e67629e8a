using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules
{
	/// <summary>
	/// Activity that holds all special activity logic
	/// id: VisualInspectionWorkflow.DefineModulesActivity
	/// </summary>
	public class DefineModulesActivity : SingleModuleDefineModulesBaseActivity
	{
		/// <summary>
		/// Define modules activity constructor
		/// </summary>
		/// <param name="systemOverview">System overview instance</param>
		/// <param name="core">Core instance</param>
		/// <param name="recordService">Record service instance</param>
		public DefineModulesActivity(ISingleModuleMaintenanceSystemOverview systemOverview, ICore core, IRecordService recordService)
                   : base(systemOverview, core, recordService)
		{
		}
	}
}
