using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data
{
    /// <summary>
    /// A module defined for the maintenance and functional-test workflows: several modules of a
    /// type may be selected, and the titrator (main device) is always part of them.
    /// </summary>
    public class FunctionalTestModule : AquariusModule
    {
        public override bool IsMultipleSelectionAllowed => true;

        public override bool IsMandatory => ModuleType == ModuleType.Eva;

        public FunctionalTestModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected)
            : base(moduleType, modelName, serialNumber, softwareVersion, isInSystem, isConnected, isInDsm, isSelected)
        {
        }

        public FunctionalTestModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
            : base(moduleType, modelName, serialNumber, softwareVersion)
        {
        }
    }
}
