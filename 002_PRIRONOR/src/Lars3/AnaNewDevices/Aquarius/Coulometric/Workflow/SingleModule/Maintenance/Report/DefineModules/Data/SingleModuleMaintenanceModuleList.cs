using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
	/// <summary>
	/// Has no members, so the interface it implements declares nothing that needs a body here.
	/// </summary>
	public class SingleModuleMaintenanceModuleList : ISingleModuleMaintenanceModuleList
	{

	}
}
