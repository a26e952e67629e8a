using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data
{
    /// <summary>
    /// The modules defined for the functional tests and maintenance of the titrator.
    /// </summary>
    public interface IFunctionalTestDefinedModuleManager : IDefinedBaseModuleManager
    {
    }
}
