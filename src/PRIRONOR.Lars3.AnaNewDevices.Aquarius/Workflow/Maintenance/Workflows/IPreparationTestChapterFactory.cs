using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Builds the preparation chapter of a maintenance.
    /// </summary>
    public interface IPreparationTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
