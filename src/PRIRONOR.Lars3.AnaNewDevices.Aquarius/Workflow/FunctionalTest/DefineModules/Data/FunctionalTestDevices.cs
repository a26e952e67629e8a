using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data
{
    /// <summary>
    /// The modules of the titrator for the functional tests: any number of modules of a type may be
    /// selected.
    /// </summary>
    public class FunctionalTestDevices : AquariusDevices
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestDevices"/> class.
        /// </summary>
        public FunctionalTestDevices(IEnumerable<Device> dsmDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, ICollection<ModuleType> moduleTypesToShow, ICollection<ModuleType> connectedModuleTypesToShow)
            : base(dsmDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow)
        {
        }

        /// <inheritdoc/>
        protected override IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected)
        {
            return new AquariusModule(moduleType, modelName, serialNumber, softwareVersion, isInSystem, isConnected, isInDsm, isSelected);
        }
    }
}
