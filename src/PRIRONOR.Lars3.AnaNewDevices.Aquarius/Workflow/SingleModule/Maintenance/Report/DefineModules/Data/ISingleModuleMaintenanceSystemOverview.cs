using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
    /// <summary>
    /// The modules offered for the maintenance report of a single module.
    /// </summary>
    public interface ISingleModuleMaintenanceSystemOverview : ISingleModuleSystemOverviewBase
    {
    }
}
