using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Builds the chapter in which the technician chooses the next steps after the adjustments.
    /// </summary>
    public interface ISpecialDefineNextStepsTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
