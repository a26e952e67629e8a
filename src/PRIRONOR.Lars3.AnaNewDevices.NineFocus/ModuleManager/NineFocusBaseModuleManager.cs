/*
 * Builds the module list for the connected NineFocus instrument by merging two sources: DSM and
 * ARM records of the customer's devices, and the modules the instrument reports through
 * IInstrumentInfo. GetModulesOverViewAsync first adds each customer device that shares the
 * instrument's system name. It then overlays or appends each reported module and finally orders
 * the list by channel. The result lives in a static list shared by all instances, and the query
 * methods read it, so they reflect only the most recent overview call. The query methods treat a
 * channel above zero as connected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using ServiceInterface;
using Device = PRIRONOR.Lars3.DSM.Arm.V1.Device;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager
{
    public class NineFocusBaseModuleManager : INineFocusBaseModuleManager, IUniqueExtension
    {
        #region member

        /// <summary>
        /// Public and static, so every instance sees the same list. GetModulesOverViewAsync clears
        /// it in place, and when the final reorder succeeds it swaps in a new list object. A
        /// reference taken before that call then no longer follows later updates.
        /// </summary>
        public static List<INineFocusModuleDefinition> NineFocusModuleDefinitions = new List<INineFocusModuleDefinition>();
        private IDsmService _dsmService;
        private ICore _core;
        private IArmService _armService;

        #endregion

        #region constructor

        public NineFocusBaseModuleManager(IDsmService dsmService, ICore core, IArmService armService)
        {
            _dsmService = dsmService;
            _core = core;
            _armService = armService;
        }

        #endregion

        /// <summary>
        /// read modules from instrument and dsm
        /// </summary>
        public async Task<List<INineFocusModuleDefinition>> GetModulesOverViewAsync(IInstrumentInfo instrumentInfo,
            CancellationToken cancellationToken)
        {
            NineFocusModuleDefinitions.Clear();

            // Stays null when DSM has no devices for the instrument, so IsInDsm and IsInSystem
            // then give false for every reported module.
            Device[] allDevicesFromCustomer = null;

            // Looked up by the serial number of the connected instrument itself.
            var dsmDevices =
                await _dsmService.GetDsmDevices(_core.Connection.DeviceIdentification.SerialNumber);

            var systemModules = new List<Device>();

            // Only the first DSM device's customer id is used, both to look up the instrument's
            // own system name and to fetch all of that customer's devices.
            if (dsmDevices != null && dsmDevices.Length > 0)
            {
                //find systemname from mainsystem
                var mainSystemName =
                    _armService.GetDevice(dsmDevices[0].DsmCustomer.Id, _core.Connection.DeviceIdentification.SerialNumber)
                        .SystemName;

                //all Devies from Customer
                allDevicesFromCustomer = await _armService.GetFastAllDevicesAsync(dsmDevices[0].DsmCustomer.Id);

                if (allDevicesFromCustomer != null)
                {
                    foreach (var device in allDevicesFromCustomer)
                    {
                        // Keeps customer devices in the instrument's system whose model name
                        // differs from the instrument's, so devices of the instrument's own model
                        // are left out.
                        if (mainSystemName != String.Empty && device.SystemName == mainSystemName)
                        {
                            if (device.ModelName != _core.Connection.DeviceIdentification.ModelName)
                            {
                                systemModules.Add(device);
                            }
                        }
                    }
                }

                // Sorting descending and then reversing gives ascending ordinal order. For
                // example, SB DES Cond, AMM Cond sorts to SB DES Cond, AMM Cond, and the reverse
                // gives AMM Cond, SB DES Cond.
                systemModules.Sort((x, y) => String.Compare(y.ModelName, x.ModelName, StringComparison.Ordinal));
                systemModules.Reverse();
            }

            var connectedModules = instrumentInfo.ModuleInfos.ToList();

            foreach (var dsmModule in systemModules)
            {
                // Gives 0 when no reported module has this serial number, which marks the entry as
                // not connected.
                var actDeviceId = GetChannelNumber(dsmModule.SerialNumber, connectedModules);

                var nineFocusModuleDefinition = new NineFocusModuleDefinition
                {
                    ModuleName = dsmModule.ModelName,
                    ModuleSerialNumber = dsmModule.SerialNumber,
                    ModuleType = GetModuleType(dsmModule.ModelName),
                    ModuleChannel = actDeviceId,
                    ModuleIsInDsm = true,
                    ModuleIsInDsmSystem = true,
                    PressureSensorIsConnected = false,
                    EasyMixIsConnected = false,
                    ModuleIsConnected = actDeviceId > 0,
                    SoftwareVersion = dsmModule.SoftwareVersion
                };
                NineFocusModuleDefinitions.Add(nineFocusModuleDefinition);
            }

            // In the second pass, each reported module either replaces the earlier entry with the
            // same serial number or is appended. A replacement carries live channel, hardware and
            // attachment data.
            foreach (var connectedModule in connectedModules)
            {
                // EasyMix units get no entry of their own. They only set EasyMixIsConnected on the
                // module that shares their Id.
                if (connectedModule.Name == "EasyMix") continue;

                var update = false;
                if (IsAlreadyInList(connectedModule.SerialNumber))
                {
                    update = true;

                    // A DMM whose serial is already listed is appended as a further entry instead
                    // of replacing the existing one.
                    if (connectedModule.Name == "DMM")
                        update = false;
                }

                // PressureSensorIsConnected has the same value for every reported module: true if
                // any reported module is the barometric pressure sensor. Entries from the DSM pass
                // keep false unless they are replaced here.
                var nineFocusModuleDefinition = new NineFocusModuleDefinition
                {
                    ModuleName = connectedModule.Name,
                    ModuleSerialNumber = connectedModule.SerialNumber,
                    ModuleType = GetModuleType(connectedModule.Name),
                    ModuleChannel = connectedModule.Id,
                    ModuleIsInDsm = IsInDsm(allDevicesFromCustomer, connectedModule.SerialNumber),
                    ModuleIsInDsmSystem = IsInSystem(allDevicesFromCustomer, connectedModule.SerialNumber,
                        _core.Connection.DeviceIdentification.SerialNumber),
                    ModuleIsConnected = true,
                    PressureSensorIsConnected = IsPressureSensorConnected(connectedModules),
                    EasyMixIsConnected = IsEasyMixConnected(connectedModule.Id, connectedModule.Name, connectedModules),
                    SoftwareVersion = connectedModule.SoftwareVersion,
                    ModuleHwId = connectedModule.HardwareVersion
                };

                if (update)
                {
                    var updateIndex =
                        NineFocusModuleDefinitions.FindIndex(
                            m => m.ModuleSerialNumber == nineFocusModuleDefinition.ModuleSerialNumber);
                    // Uses the same serial match as IsAlreadyInList, so the first entry with that
                    // serial number is the one replaced.
                    if (updateIndex >= 0)
                    {
                        NineFocusModuleDefinitions[updateIndex] = nineFocusModuleDefinition;
                    }
                }
                else
                {
                    NineFocusModuleDefinitions.Add(nineFocusModuleDefinition);
                }
            }

            try
            {
                // Orders by channel descending, then moves the channel-19 entry to the end. For
                // example, channels 3, 19, 0, 2 sort to 19, 3, 2, 0, and the move gives 3, 2, 0,
                // 19.
                NineFocusModuleDefinitions.Sort(
                    (a, b) => b.ModuleChannel.CompareTo(a.ModuleChannel));
                var tempModuleDefinitionList = new ObservableCollection<INineFocusModuleDefinition>(
                    NineFocusModuleDefinitions);
                tempModuleDefinitionList.Move(
                    NineFocusModuleDefinitions.FindIndex(x => x.ModuleChannel == 19),
                    NineFocusModuleDefinitions.Count - 1);
                NineFocusModuleDefinitions = tempModuleDefinitionList.ToList();
                return NineFocusModuleDefinitions;
            }
            catch (Exception)
            {
                // When no entry has channel 19, including when the list is empty, FindIndex gives
                // -1 and Move throws. The list is then returned sorted by channel descending only,
                // since the in-place sort has already run.
                return NineFocusModuleDefinitions;
            }
        }

        private int GetChannelNumber(string moduleSerialNumber, List<IModuleInfo> connectedModules)
        {
            var subId = 0;

            try
            {
                // First throws when no reported module matches. The exception is swallowed, so the
                // default 0 is returned.
                subId = connectedModules.First(o => o.SerialNumber == moduleSerialNumber).Id;
            }
            catch (Exception)
            {
                //Ignore
            }

            return subId;
        }

        private bool IsInDsm(Device[] customerDevices, string serialNumber)
        {
            // False when the customer device lookup never ran or found nothing.
            return customerDevices != null && customerDevices.Any(o => o.SerialNumber == serialNumber);
        }

        public bool IsModuleTypeConnected(ModuleType moduleType)
        {
            // DSM entries not found among the reported modules have channel 0, so they do not
            // count here or in the two methods below.
            return NineFocusModuleDefinitions.Exists(x => x.ModuleType == moduleType && x.ModuleChannel > 0);
        }

        public int AmountOfModuleTypeConnected(ModuleType moduleType)
        {
            return NineFocusModuleDefinitions.Count(x => x.ModuleType == moduleType && x.ModuleChannel > 0);
        }

        public List<INineFocusModuleDefinition> GetListOfModuleTypeConnected(ModuleType moduleType)
        {
            var connected = new List<INineFocusModuleDefinition>();
            foreach (var module in NineFocusModuleDefinitions)
            {
                if (module.ModuleType == moduleType && module.ModuleChannel > 0)
                    connected.Add(module);
            }

            return connected;
        }

        public INineFocusModuleDefinition GetBaseUnitModuleDefinition()
        {
            // Returns the first NineFocus-type entry in the current list order, or null if there
            // is none.
            foreach (var module in NineFocusModuleDefinitions)
            {
                if (module.ModuleType == ModuleType.NineFocus)
                    return module;
            }

            return null;
        }

        public bool IsOptionalDmmModuleConnected()
        {
            // Counts only channels above 1, so a DMM on channel 1 is not reported as optional.
            return NineFocusModuleDefinitions.Exists(x => x.ModuleType == ModuleType.Dmm && x.ModuleChannel > 1);
        }

        public bool IsOptionalModuleConnected()
        {
            // Uses a case-sensitive substring match for AMM and counts only entries on channels
            // above 1.
            return NineFocusModuleDefinitions.Any(x => x.ModuleChannel > 1 && x.ModuleName.Contains("AMM"));
        }

        private bool IsInSystem(Device[] customerDevices, string moduleSerialNumber, string systemName)
        {
            // True when a customer device has this serial number and its SystemName equals the
            // third argument. The overview call passes the instrument's serial number as that
            // argument.
            return customerDevices != null && customerDevices.Any(o => o.SystemName == systemName && o.SerialNumber == moduleSerialNumber);
        }

        private bool IsAlreadyInList(string serialNumber)
        {
            return NineFocusModuleDefinitions.Any(x => x.ModuleSerialNumber == serialNumber );
        }

        private bool IsEasyMixConnected(int actDeviceId, string actDeviceName, List<IModuleInfo> moduleInfos)
        {
            // True when a reported EasyMix has the same Id as this module, and this module is the
            // DMM or has AMM in its name.
            return moduleInfos.Any(x =>
                    x.Name == "EasyMix"
                    && x.Id == actDeviceId
                    && (actDeviceName == "DMM" || actDeviceName.Contains("AMM")));
        }

        private bool IsPressureSensorConnected(List<IModuleInfo> moduleInfos)
        {
            // Uses the same name string that GetModuleType maps to ModuleType.PressureSensor.
            return moduleInfos.Any(x => x.Name == "Barometric Pressure Sensor USB");
        }

        /// <summary>
        /// Needs an exact, case-sensitive match of the model name; anything else, including null,
        /// gives ModuleType.None.
        /// </summary>
        private ModuleType GetModuleType(string modelName)
        {
            switch (modelName)
            {
                case "SB DES pH Redox":
                    return ModuleType.SbDesPhRedox;
                case "SB DES Cond":
                    return ModuleType.SbDesCond;
                case "DO Sensor DES":
                    return ModuleType.DoSensorDes;
                case "AMM Cond":
                    return ModuleType.AmmCond;
                case "AMM pH Redox Ion":
                    return ModuleType.AmmPhRedoxIon;
                case "EasyMix":
                    return ModuleType.EasyMix;
                case "DMM":
                    return ModuleType.Dmm;
                case "NineFocus":
                    return ModuleType.NineFocus;
                case "Barometric Pressure Sensor USB":
                    return ModuleType.PressureSensor;
                default:
                    return ModuleType.None;
            }
        }
    }

    #region NineFocusModuleDefinition

    internal class NineFocusModuleDefinition
        : INineFocusModuleDefinition
    {
        #region ctor

        public NineFocusModuleDefinition()
        {
            // Every definition starts selected, including those built during the overview.
            IsSelected = true;
        }

        #endregion

        public string ModuleName { get; set; }
        public string ModuleSerialNumber { get; set; }
        public ModuleType ModuleType { get; set; }
        public int ModuleChannel { get; set; }
        public bool ModuleIsInDsm { get; set; }
        public bool ModuleIsInDsmSystem { get; set; }
        public string ModuleHwId { get; set; }
        public bool ModuleIsConnected { get; set; }
        public bool PressureSensorIsConnected { get; set; }
        public bool EasyMixIsConnected { get; set; }
        public string SoftwareVersion { get; set; }
        public bool IsSelected { get; set; }
    }

    #endregion
}
