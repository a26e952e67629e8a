using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Calralio.Workflow;
using PRIRONOR.Calralio.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Marker interface that lets the cleaning factory be resolved separately from other
    /// definable-module factories.
    /// </summary>
    public interface ICleaningTestChapterFactory : IDefinableModulesTestChapterFactory
    {
    }
}
