using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    /// <summary>
    /// The single-module maintenance's own IDefineModulesTestChapterFactory: the full maintenance workflow has its own class of
    /// the same role, and the device registers each class by its interfaces, so the single-module
    /// classes are asked for by this interface.
    /// </summary>
    public interface ISingleModuleDefineModulesTestChapterFactory : IDefineModulesTestChapterFactory
    {
    }
}
