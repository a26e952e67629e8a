using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
    /// <summary>
    /// Model that holds the module list that will be used when AQ is performing the maintenance
    /// </summary>
    public class SingleModuleMaintenanceModuleList : ISingleModuleMaintenanceModuleList
    {
        /// <summary>
        /// Model that holds the module list that will be used when AQ is performing the maintenance
        /// </summary>
        public SingleModuleMaintenanceModuleList()
        {
        }
		
    }
}
