using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules
{
	/// <summary>
	/// ViewModel that hold all binding definitions for the activity
	/// id: VisualInspectionWorkflow.DefineModulesActivityViewModel
	/// </summary>
    public class DefineModulesActivityViewModel : SingleModuleDefineModulesBaseActivityViewModel
	{
		/// <summary>
		/// Viewmodel constructor
		/// </summary>
		/// <param name="activity">Activity instance</param>
		public DefineModulesActivityViewModel(DefineModulesActivity activity) : base(activity)
		{
		}
    }
}
