using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Builds the visual inspection chapter of a maintenance.
    /// </summary>
    public interface IVisualInspectionTestChapterFactory : IDefinableModulesTestChapterFactory
    {
    }
}
