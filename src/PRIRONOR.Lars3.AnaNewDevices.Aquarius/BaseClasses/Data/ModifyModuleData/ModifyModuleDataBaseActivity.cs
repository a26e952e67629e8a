/*
 * Extends the multiple-data activity so that one edited property list is kept per module of the
 * type a subclass names. Initialization asks the module manager for those modules and clones the
 * first template list once per module, numbering modules from 1. Only then does the base read
 * current values and run the registration checks against those lists. Both checks and the record
 * step work per module serial number, and a module count of zero forces Error after the base has
 * set Ready.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyModuleData
{
    public abstract class ModifyModuleDataBaseActivity : ModifyMultipleDataActivity
    {
        private readonly ICore _core;
        private readonly IRecordService _recordService;
        private readonly IArmService _armService;
        private readonly IAquariusBaseModuleManager _moduleManager;
        private readonly IDeviceProperties _devicePropertyList;

        /// <summary>
        /// Filled in OnInitializeAsync before the base initialization runs, because the base reads
        /// PropertiesToModify; holds one entry per module, or none when the template is empty.
        /// </summary>
        private List<IDevicePropertiesList> _propertiesToModify;

        protected abstract ModuleType ModuleType { get; }

        public override IReadOnlyList<IDevicePropertiesBaseList> PropertiesToModify => _propertiesToModify;

        public override bool HasUnsavedData => PropertiesToModify.Any(x => x.HasUnsavedData);

        /// <summary>
        /// True only when the module manager returned no modules of ModuleType during
        /// initialization.
        /// </summary>
        public bool NoModuleError { get; private set; }

        public ModifyModuleDataBaseActivity(IDeviceProperties propertyList, [NotNull] IAquariusBaseModuleManager moduleManager, ICore core, IDeviceCommunication deviceCommunication, IRecordService recordService, IArmService armService) : base(core, deviceCommunication, recordService, armService)
        {
            if (moduleManager == null) throw new ArgumentNullException(nameof(moduleManager));

            _moduleManager = moduleManager;
            _core = core;
            _recordService = recordService;
            _armService = armService;

            _devicePropertyList = propertyList;
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await _moduleManager.Initialize(cancellationToken);

            var modules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
            var totalModules = modules.Count;

            var index = 1;
            var newPropertiesToModifyList = new List<IDevicePropertiesList>();
            // Only the first template list serves as the pattern for every module; an empty
            // template builds no lists even when modules exist, while the zero-module check below
            // still uses the real count.
            if (_devicePropertyList.DeviceProperties.Count > 0)
            {
                foreach (var module in modules)
                {
                    // With two modules the lists get module numbers 1 and 2, and a module named
                    // "Pump" with serial "123" yields the list name "Pump 123".
                    newPropertiesToModifyList.Add(new DevicePropertiesList(_devicePropertyList.DeviceProperties[0].List, index, module) { Name = module.Name + " " + module.SerialNumber});
                    index++;
                }
            }

            _propertiesToModify = newPropertiesToModifyList;

            await base.OnInitializeAsync(cancellationToken);

            // Checked after the base call, since the base ends by setting Ready and would
            // overwrite an earlier Error.
            if (totalModules == 0)
            {
                NoModuleError = true;
                State = ModifyMultipleDataState.Error;
            }
        }

        protected override async Task<bool> AllModulesAreInDsm(CancellationToken cancellationToken)
        {
            // Fetches the module list again and returns false at the first serial number for which
            // the ARM service returns no devices; no modules gives true.
            var modules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);
            foreach (var module in modules)
            {
                var result = await _armService.GetDevicesAsync(module.SerialNumber);
                if (result.Length == 0)
                {
                    return false;
                }
            }
            return true;
        }

        protected override async Task<bool> AllModulesHaveSameCustomerIdAsEva(CancellationToken cancellationToken)
        {
            var modules = await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType, cancellationToken);

            // One query fetches the customer's devices of the two model types, and every module
            // serial must appear in it; one missing serial gives false, no modules gives true.
            var customerId = _core.Context.DsmDevice.DsmCustomer.Id;
            var result = await _armService.GetDevicesByCustomerIdAndModelTypesAsync(customerId, new string[] { "Titrator", "Accessories" }, false);
         
            foreach (var module in modules)
            {
                if (result.All(x => x.SerialNumber != module.SerialNumber))
                {
                    return false;
                }
            }
            return true;
        }

        public override async Task Execute()
        {
            // On success the base leaves State at ReadyToFinish, and completion is raised here in
            // that case.
            await base.Execute();

            if (State == ModifyMultipleDataState.ReadyToFinish)
            {             
                RaiseCompleted();
            }
        }

        protected override async void CreateRecord()
        {
            // Unlike the base, each module gets its own record, and a module whose device lookup
            // returns null or throws gets no record.
            foreach (var list in _propertiesToModify)
            {
                string customerId = _core.Context.DsmDevice.DsmCustomer.Id;
                Device device = null;
                try
                {
                    device = await _armService.GetDeviceAsync(customerId, list.ModuleData.SerialNumber);
                }
                catch
                {
                    // ignored
                }

                if (device != null)
                {
                    _recordService.StartRecord(GetType().FullName);
                    var formattedResult = new FormattedResult();
                    formattedResult.AppendTitle(new Title { Key = ActivityNameTextId });

                    foreach (var propertyData in list.List)
                    {
                        formattedResult.AppendParameter(new TranslatableParameter
                        {
                            Key = propertyData.PropertyNameKey,
                            Value = propertyData.NewValue
                        });
                    }

                    _recordService.AppendPart(formattedResult);
                    _recordService.FinishRecord(device);
                }
            }
        }
    }
}
