using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Builds the chapter in which the modules are defined.
    /// </summary>
    public interface IDefineModulesTestChapterFactory : IAquariusBaseTestChapterFactory
    {
    }
}
