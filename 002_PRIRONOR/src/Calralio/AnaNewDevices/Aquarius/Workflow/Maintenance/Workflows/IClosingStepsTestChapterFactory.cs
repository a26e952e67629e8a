using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Calralio.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Marker interface for this closing factory; it is internal, so it can only be used inside
    /// this assembly.
    /// </summary>
    internal interface IClosingStepsTestChapterFactory : IClosingStepsBaseTestChapterFactory
    {
    }
}
