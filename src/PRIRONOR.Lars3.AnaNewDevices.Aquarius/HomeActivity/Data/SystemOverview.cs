/*
 * Aquarius system overview that tells SystemOverviewBase which module types to show and how to
 * build the device set. Both lists of shown types hold the same five types. GetAquariusDevices
 * wraps the system devices and connected modules in a FunctionalTestDevices object and initializes
 * it before returning it.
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


namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.HomeActivity.Data
{
    public class SystemOverview : SystemOverviewBase, ISystemOverview
    {
        #region Constructor

        public SystemOverview(ICore core, IArmService armService, IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication)
            : base(core, armService, moduleManager, deviceCommunication)
        {
        }

		#endregion

		#region ISystemOverview Members

		protected override List<ModuleType> ModuleTypesToShow
        {
            get
            {
                // A new list is built on every get, in the fixed order Eva, DDrive, Burette,
                // DPump, Terminal.
                return new List<ModuleType>
                       {
                           ModuleType.Eva,
                           ModuleType.DDrive,
                           ModuleType.Burette,
                           ModuleType.DPump,
                           ModuleType.Terminal
                       };
            }
        }

		protected override List<ModuleType> ConnectedModuleTypesToShow
        {
            get
            {
                // This calls the getter above, so it gets the same contents as ModuleTypesToShow
                // but in a separate list instance.
                return ModuleTypesToShow;
            }
        }

        #endregion

        #region SystemOverviewBase Members

        protected override IAquariusDevices GetAquariusDevices(IEnumerable<Device> systemDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, IList<ModuleType> moduleTypesToShow, IList<ModuleType> connectedModuleTypesToShow)
        {
            FunctionalTestDevices devices = new FunctionalTestDevices(systemDevices, connectedModules, moduleTypesToShow, connectedModuleTypesToShow);
            // Initialize is called before the object is returned, so every device set handed back
            // has already been initialized.
            devices.Initialize();
            return devices;
        }

        #endregion
    }
}
