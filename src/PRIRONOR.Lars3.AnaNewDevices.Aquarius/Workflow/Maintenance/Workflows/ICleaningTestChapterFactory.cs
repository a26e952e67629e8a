/*
 * Cleaning chapter factory contract that adds no members to the definable-modules factory
 * contract.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public interface ICleaningTestChapterFactory : IDefinableModulesTestChapterFactory
    {
    }
}
