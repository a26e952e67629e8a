/*
 * Module entry for the single module functional test that forbids multiple selection, makes only
 * the Eva module mandatory and disables an Eva that is not connected; both constructors pass their
 * arguments unchanged to AquariusModule.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
    public class SingleModuleFunctionalTestModule : AquariusModule
    {
        public override bool IsMultipleSelectionAllowed
        {
            get
            {
                return false;
            }
        }

        public override bool IsMandatory
        {
            get
            {
                // True only when ModuleType is Eva; every other module type is optional.
                return
                    this.ModuleType == ModuleType.Eva ||
                    this.ModuleType == ModuleType.Eva ||
                    this.ModuleType == ModuleType.Eva ||
                    this.ModuleType == ModuleType.Eva ||
                    this.ModuleType == ModuleType.Eva ||
                    this.ModuleType == ModuleType.Eva;
            }
        }

        public override bool IsEnabled
        {
            get
            {
                // Every non-Eva module stays enabled whatever its connection; an Eva is enabled
                // only while connected, so an Eva with IsConnected false is disabled.
                return this.ModuleType != ModuleType.Eva || this.IsConnected;
            }
        }

        public SingleModuleFunctionalTestModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected)
            : base(moduleType, modelName, serialNumber, softwareVersion, isInSystem, isConnected, isInDsm, isSelected)
        {
        }

        public SingleModuleFunctionalTestModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
            : base(moduleType, modelName, serialNumber, softwareVersion)
        {
        }
    }
}
