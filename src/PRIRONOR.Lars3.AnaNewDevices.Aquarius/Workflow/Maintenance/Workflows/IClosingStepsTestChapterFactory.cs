using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Marker interface for this closing factory.
    /// </summary>
    public interface IClosingStepsTestChapterFactory : IClosingStepsBaseTestChapterFactory
    {
    }
}
