using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Checklist.ModuleChecklist
{
    /// <summary>
    /// Checklist for the connected modules of one type (e.g. cleaning of every dDrive): the items
    /// are shown once per module. It also tells whether all modules are registered in DSM and belong
    /// to the customer of the main device.
    /// </summary>
    public abstract class ModuleChecklistBaseActivity : MultipleChecklistBaseActivity
    {
        private readonly IMultipleBaseChecklist _checklistItems;
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IBaseModuleManager _moduleManager;
        private readonly IArmService _armService;
        private bool _modulesAreInDsm = true;
        private bool _modulesHaveSameCustomerIdAsEva = true;

        /// <summary>
        /// Gets the type of the modules checked.
        /// </summary>
        public abstract ModuleType ModuleType { get; }

        /// <summary>
        /// Gets the id of the checklist section; the tables of the modules are named after it.
        /// </summary>
        protected abstract string SectionId { get; }

        /// <summary>
        /// Gets the title of the checklist section.
        /// </summary>
        protected abstract string SectionTitle { get; }

        /// <summary>
        /// Gets the core.
        /// </summary>
        protected ICore Core => _core;

        /// <summary>
        /// Gets the communication with the device.
        /// </summary>
        protected IDeviceCommunication DeviceCommunication => _deviceCommunication;

        /// <summary>
        /// Gets a value whether every checked module is registered in DSM.
        /// </summary>
        public bool ModulesAreInDsm
        {
            get { return _modulesAreInDsm; }
            private set
            {
                _modulesAreInDsm = value;
                RaisePropertyChanged(nameof(ModulesAreInDsm));
            }
        }

        /// <summary>
        /// Gets a value whether every checked module belongs to the customer of the main device.
        /// </summary>
        public bool ModulesHaveSameCustomerIdAsEva
        {
            get { return _modulesHaveSameCustomerIdAsEva; }
            private set
            {
                _modulesHaveSameCustomerIdAsEva = value;
                RaisePropertyChanged(nameof(ModulesHaveSameCustomerIdAsEva));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleChecklistBaseActivity"/> class.
        /// </summary>
        /// <param name="checklistItems">The items shown for each module.</param>
        /// <param name="core">The core.</param>
        /// <param name="deviceCommunication">The communication with the device.</param>
        /// <param name="moduleManager">The module manager that lists the modules.</param>
        /// <param name="recordService">The record service.</param>
        /// <param name="armService">The ARM service that knows the devices of the customer.</param>
        /// <exception cref="ArgumentNullException">An argument is null.</exception>
        protected ModuleChecklistBaseActivity(IMultipleBaseChecklist checklistItems, ICore core, IDeviceCommunication deviceCommunication,
            IBaseModuleManager moduleManager, IRecordService recordService, IArmService armService)
            : base(checklistItems, recordService)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (deviceCommunication == null) throw new ArgumentNullException(nameof(deviceCommunication));
            if (moduleManager == null) throw new ArgumentNullException(nameof(moduleManager));
            if (armService == null) throw new ArgumentNullException(nameof(armService));

            _checklistItems = checklistItems;
            _core = core;
            _deviceCommunication = deviceCommunication;
            _moduleManager = moduleManager;
            _armService = armService;
        }

        /// <summary>
        /// One section per module and group of items; the DSM and customer checks run on the modules
        /// found.
        /// </summary>
        protected override async Task<List<ISingleBaseChecklist>> GetInitializedChecklist(CancellationToken cancellationToken)
        {
            var modules = (await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken)).ToList();
            ModulesAreInDsm = modules.All(m => m.IsInDsm);
            ModulesHaveSameCustomerIdAsEva = await AllModulesHaveSameCustomerIdAsEva(modules);

            var checklist = new List<ISingleBaseChecklist>();
            foreach (var module in modules)
            {
                var index = 1;
                foreach (var items in _checklistItems?.ChecklistList ?? Enumerable.Empty<IChecklistItems>())
                {
                    checklist.Add(new SingleModuleChecklist($"{SectionId}{module.ModuleNumber}_{index++}", items, module, items.TitleNameKey));
                }
            }
            return checklist;
        }

        private async Task<bool> AllModulesHaveSameCustomerIdAsEva(IEnumerable<IModuleData> modules)
        {
            var customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            var devicesOfCustomer = await _armService.GetDevicesByCustomerIdAndModelTypesAsync(customerId, new[] { "Titrator", "Accessories" }, false);
            return modules.All(module => devicesOfCustomer.Any(device => device.SerialNumber == module.SerialNumber));
        }
    }
}
