/*
 * Collects what the module definition step shows. It initializes the module manager and looks up
 * the DSM system the current device belongs to. It gathers that customer's DSM devices in the same
 * system and reads the connected modules for each module type to show. Subclasses decide which
 * module types appear, and they build the result in GetAquariusDevices, which receives all of
 * these collections at the end of Initialize. AquariusDevices stays null until Initialize has
 * completed.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    public abstract class SystemOverviewBase : ObservableObject, ISystemBaseOverview, IUniqueExtension
    {
        private readonly IConnectedModuleManager _moduleManager;
        private readonly IDeviceCommunication _deviceCommunication;

        private readonly ICore _core;
        private readonly IArmService _armService;

        protected abstract List<ModuleType> ModuleTypesToShow { get; }

        protected abstract List<ModuleType> ConnectedModuleTypesToShow { get; }

        protected abstract IAquariusDevices GetAquariusDevices(IEnumerable<Device> systemDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, IList<ModuleType> moduleTypesToShow, IList<ModuleType> connectedModuleTypesToShow);

        public IAquariusDevices AquariusDevices { get; private set; }

        /// <summary>
        /// A new array is built on each read; only devices of these model types are fetched from
        /// DSM.
        /// </summary>
        protected string[] DsmModelTypes { get { return new string[] { "Titrator", "Accessories" }; } }

        public SystemOverviewBase(ICore core, IArmService armService, IConnectedModuleManager moduleManager, IDeviceCommunication deviceCommunication)
        {
            if (core == null)
            {
                throw new ArgumentNullException(nameof(core));
            }

            if (armService == null)
            {
                throw new ArgumentNullException(nameof(armService));
            }

            if (moduleManager == null)
            {
                throw new ArgumentNullException(nameof(moduleManager));
            }

            if (deviceCommunication == null)
            {
                throw new ArgumentNullException(nameof(deviceCommunication));
            }

            this._core = core;
            this._armService = armService;
            this._moduleManager = moduleManager;
            this._deviceCommunication = deviceCommunication;
        }

        public virtual async Task Initialize(CancellationToken cancellationToken)
        {
            // Initialized before any of the per-type module queries below are made through it.
            await this._moduleManager.Initialize(cancellationToken);

            string systemName = string.Empty;

            IDsmDevice dsmDevice = this._core.Context.DsmDevice;
            // A failed lookup leaves systemName empty, which leaves systemDevices empty instead of
            // ending Initialize.
            try
            {
                Device device = await this._armService.GetDeviceByIdAsync(dsmDevice.Id);
                systemName = device.SystemName;
            }
            catch
            {
                // Ignore any exceptions
            }

            string customerId = this._core.Context.DsmDevice.DsmCustomer.Id;
            IEnumerable<Device> systemDevices = new List<Device>();
            // With no system name there is nothing to match, so the customer device query is
            // skipped entirely.
            if(!string.IsNullOrWhiteSpace(systemName))
            {
                var dsmDevices = await this._armService.GetDevicesByCustomerIdAndModelTypesAsync(customerId, this.DsmModelTypes, includeStaffMembers: false);

                // The filter is deferred, so it runs each time GetAquariusDevices or later code
                // enumerates systemDevices; the match is an exact, case-sensitive string
                // comparison.
                systemDevices = dsmDevices.Where(device => device.SystemName == systemName);
            }

            Dictionary<ModuleType, IList<IModuleData>> connectedModules = new Dictionary<ModuleType, IList<IModuleData>>();
            foreach (ModuleType moduleType in this.ModuleTypesToShow)
            {
                IList<IModuleData> moduleData;
                // The Eva entry is built from the current DSM device and the firmware version read
                // from the instrument, not from the module manager. A property value that is not a
                // string makes the cast throw, and errors here are not caught, so they end
                // Initialize.
                if (moduleType == ModuleType.Eva)
                {
                    string firmwareVersion = (string)await this._deviceCommunication.GetProperty(cancellationToken, AquariusConstants.MainDeviceFirmwareVersionPropertyAddress);

                    moduleData = new List<IModuleData>() { new ModuleData(dsmDevice.ModelName, dsmDevice.SerialNumber, moduleType, 1, true, firmwareVersion) };
                }
                else
                {
                    moduleData = new List<IModuleData>(await this._moduleManager.GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken));
                }

                // Dictionary.Add throws if ModuleTypesToShow lists the same module type twice.
                connectedModules.Add(moduleType, moduleData);
            }

            this.AquariusDevices = this.GetAquariusDevices(systemDevices, connectedModules, this.ModuleTypesToShow, this.ConnectedModuleTypesToShow);
        }
    }
}
