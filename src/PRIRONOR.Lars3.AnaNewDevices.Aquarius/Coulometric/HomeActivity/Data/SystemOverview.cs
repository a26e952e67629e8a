/*
 * System overview for the coulometric setup. It fixes the module types to display as DPump,
 * GeneratorElectrode, DSens and GeneratorInterface, and uses the same set for connected modules.
 * For the device model it builds a FunctionalTestDevices from the system devices and the
 * connected-module map, initializes it and returns it.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.HomeActivity.Data
{
    public class SystemOverview : SystemOverviewBase, ISystemOverview
    {
        /// <summary>
        /// Builds a new list on every access in this fixed order, so changing a returned list does
        /// not affect later reads.
        /// </summary>
        protected override List<ModuleType> ModuleTypesToShow => new List<ModuleType>
        {
            ModuleType.DPump,
            ModuleType.GeneratorElectrode,
            ModuleType.DSens,
            ModuleType.GeneratorInterface
        };
        protected override List<ModuleType> ConnectedModuleTypesToShow => ModuleTypesToShow;

        public SystemOverview(ICore core, IArmService armService, IConnectedModuleManager moduleManager,
            IDeviceCommunication deviceCommunication)
            : base(core, armService, moduleManager, deviceCommunication)
        {
        }

        protected override IAquariusDevices GetAquariusDevices(IEnumerable<Device> systemDevices,
            Dictionary<ModuleType, IList<IModuleData>> connectedModules, IList<ModuleType> moduleTypesToShow,
            IList<ModuleType> connectedModuleTypesToShow)
        {
            var aquariusDevices = new FunctionalTestDevices(systemDevices, connectedModules,
                moduleTypesToShow, connectedModuleTypesToShow);
            // Initialize runs before the return, so the caller receives an instance already set up
            // from the four inputs.
            aquariusDevices.Initialize();
            return aquariusDevices;
        }
    }
}
