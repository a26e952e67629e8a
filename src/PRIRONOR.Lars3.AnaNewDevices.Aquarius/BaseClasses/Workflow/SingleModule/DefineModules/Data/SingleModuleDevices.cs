/*
 * Specializes the Aquarius device collection for the single module functional test. Everything the
 * base builds stays the same, except that each module it creates through GetAquariusModule is a
 * SingleModuleFunctionalTestModule, which allows one selection and makes only the Eva mandatory.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data
{
    public class SingleModuleDevices : AquariusDevices
    {
        public SingleModuleDevices(IEnumerable<Device> dsmDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, ICollection<ModuleType> moduleTypesToShow, ICollection<ModuleType> connectedModuleTypesToShow)
            : base(dsmDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow)
        { }

        /// <summary>
        /// Arguments are passed through unchanged and in the same order.
        /// </summary>
        protected override IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected)
        {
            return new SingleModuleFunctionalTestModule(moduleType, modelName, serialNumber, softwareVersion, isInSystem, isConnected, isInDsm, isSelected);
        }
    }
}
