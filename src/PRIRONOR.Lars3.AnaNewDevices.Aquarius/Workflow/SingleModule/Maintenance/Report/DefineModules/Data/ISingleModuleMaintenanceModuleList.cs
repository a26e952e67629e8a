using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.DefineModules.Data
{
    /// <summary>
    /// The module types a single module maintenance report can be made for.
    /// </summary>
    public interface ISingleModuleMaintenanceModuleList : ISingleModuleFunctionalTestModuleBaseList
    {
    }
}
