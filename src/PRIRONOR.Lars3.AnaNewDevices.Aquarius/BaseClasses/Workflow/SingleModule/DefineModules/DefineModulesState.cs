/*
 * Phases of defining modules: initializing, choosing a module type, choosing modules, calibrating,
 * and then error or finished.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules
{
    public enum DefineModulesState
    {
        Initializing,
        SelectingModuleType,
        SelectingModules,
        Calibrating,
        Error,
        Finished
    }
}
