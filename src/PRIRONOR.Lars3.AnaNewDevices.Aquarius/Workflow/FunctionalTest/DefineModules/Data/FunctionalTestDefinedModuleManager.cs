using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data
{
    /// <summary>
    /// The modules defined for the functional tests and maintenance of the titrator; the connected
    /// modules while none are defined.
    /// </summary>
    public class FunctionalTestDefinedModuleManager : DefinedBaseModuleManager, IFunctionalTestDefinedModuleManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestDefinedModuleManager"/> class.
        /// </summary>
        public FunctionalTestDefinedModuleManager(ICore core, IConnectedModuleManager connectedModuleManager)
            : base(core, connectedModuleManager)
        {
        }
    }
}
