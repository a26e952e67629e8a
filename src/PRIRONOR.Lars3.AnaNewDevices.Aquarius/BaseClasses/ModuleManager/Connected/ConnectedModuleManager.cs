/*
 * Reads the module inventory of an Aquarius instrument over a live device connection and answers
 * per-module questions for the base module manager. Initialize must run first, while the core is
 * Connected. It caches the instrument info, and GetModuleName and GetSoftwareVersion search that
 * info's module list by serial number. Module counts and serial numbers are read as device
 * properties whose addresses depend on the module type and, for serials, on the module number. The
 * count, name, version, serial and DSM lookups swallow exceptions and fall back to 0, an empty
 * string or false, so callers see missing data rather than errors.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected
{
    using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
    using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
    using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
    using PRIRONOR.Lars3.DSM.Arm.V1;
    using ServiceInterface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class ConnectedModuleManager : AquariusBaseModuleManager, IConnectedModuleManager
    {
        #region Data

        /// <summary>
        /// Its CoreState gates Initialize and the module enumeration; no other member reads it.
        /// </summary>
        private readonly ICore _core;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly IArmService _armService;

        #endregion

        #region Properties

        /// <summary>
        /// Null until Initialize completes; only this class assigns it.
        /// </summary>
        public IInstrumentInfo InstrumentInfo { get { return _instrumentInfo; } }
        private IInstrumentInfo _instrumentInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// All three dependencies are required; a null one throws ArgumentNullException naming that
        /// parameter before any field is set.
        /// </summary>
        public ConnectedModuleManager(ICore core, IDeviceCommunication deviceCommunication, IArmService armService)
        {
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

            if (deviceCommunication == null)
            {
                throw new ArgumentNullException("deviceCommunication");
            }

            if (armService == null)
            {
                throw new ArgumentNullException("armService");
            }

            this._core = core;
            this._deviceCommunication = deviceCommunication;
            this._armService = armService;
        }

        #endregion

        #region Methods

        public async override Task Initialize(System.Threading.CancellationToken cancellationToken)
        {
            // Only Connected counts as usable (the core has no standby state); any other core state
            // throws before the device is queried.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            // Cached for the lifetime of the manager and never refreshed, so GetModuleName and
            // GetSoftwareVersion see the modules as they were at this call until Initialize runs
            // again.
            _instrumentInfo = await _deviceCommunication.GetInstrumentInfoAsync(cancellationToken);
        }

        public async override Task<ICollection<IModuleData>> GetModuleNamesAndSerialNumbersAsync(ModuleType moduleType, System.Threading.CancellationToken cancellationToken)
        {
            // Same connection gate as Initialize, checked on every call so enumeration never
            // reaches the device while disconnected.
            if (_core.CoreState != CoreState.Connected)
            {
                throw new ConnectionRequiredException();
            }

            return await base.GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken);
        }

        protected async override Task<int> GetNumberOfModules(ModuleType moduleType, System.Threading.CancellationToken cancellationToken)
        {
            int result = 0;

            string modulePropertyAddress;
            // Only types with a count property are queried. Terminal, None and GeneratorInterface
            // count as exactly one without a device call, and any other type reports 0.
            switch (moduleType)
            {
                case ModuleType.DDrive:
                    modulePropertyAddress = AquariusConstants.DDriveNumberPropertyAddress;
                    break;
                case ModuleType.Burette:
                    modulePropertyAddress = AquariusConstants.BuretteNumberPropertyAddress;
                    break;
                case ModuleType.DSens:
                    modulePropertyAddress = AquariusConstants.DSensNumberPropertyAddress;
                    break;
                case ModuleType.DPump:
                    modulePropertyAddress = AquariusConstants.DPumpNumberPropertyAddress;
                    break;
                case ModuleType.GeneratorElectrode:
                    modulePropertyAddress = AquariusConstants.GeneratorElectrodeNumberPropertyAddress;
                    break;
                case ModuleType.Terminal:
                case ModuleType.None:
                case ModuleType.GeneratorInterface:
                    result = 1;
                    return result;
                default:
                    return result;
            }

            try
            {
                object numberOfModules = await _deviceCommunication.GetProperty(cancellationToken, modulePropertyAddress);
                // The property must come back as a boxed int; a failed read or a value of another
                // type is swallowed and leaves the count at 0.
                result = (int)numberOfModules;
            }
            catch { }

            // At most one DDrive and one Burette are reported, whatever the device says: a
            // reported count of 3 burettes becomes 1, while 0 stays 0.
            if (moduleType == ModuleType.DDrive || moduleType == ModuleType.Burette)
            {
                if (result > 1)
                {
                    result = 1;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches the cached module list on both the type derived from each entry's name and the
        /// serial number, so two modules of one type are told apart by serial; with no match the
        /// name stays empty.
        /// </summary>
        protected async override Task<string> GetModuleName(ModuleType moduleType, int moduleNumber, string moduleSerialNumber, System.Threading.CancellationToken cancellationToken)
        {
            string result = string.Empty;

            // If Initialize has not run, _instrumentInfo is null and the resulting exception is
            // swallowed here, giving an empty name.
            try
            {
                ModuleType moduleTypeLocal = moduleType;
                if (moduleTypeLocal == ModuleType.Burette)
                {
                    moduleTypeLocal = ModuleType.Burette;
                }

                // Name
                foreach (IModuleInfo moduleInfo in _instrumentInfo.ModuleInfos)
                {
                    // The entry name is turned back into a ModuleType through
                    // GetModuleTypeFromModuleInfoName, so only names that switch recognises can
                    // match their own type.
                    if (moduleTypeLocal == GetModuleTypeFromModuleInfoName(moduleInfo.Name)
                        && moduleSerialNumber == moduleInfo.SerialNumber)
                    {
                        result = moduleInfo.Name;
                        break;
                    }
                }

                // Burette volume if necessary
                if (moduleType == ModuleType.Burette || moduleType == ModuleType.Burette)
                {
                    // For burettes, the volume for this module number is read from the device and
                    // appended, e.g. "Burette" with a reported 10 becomes "Burette 10 mL". If that
                    // read fails after the name was found, the name is returned without the
                    // suffix.
                    int burVolume = (int)await _deviceCommunication.GetProperty(cancellationToken, AquariusConstants.GetBuretteVolumePropertyAddress(moduleNumber));

                    result += string.Format(" {0} mL", burVolume);
                }
            }
            catch { }

            return result;
        }

        private ModuleType GetModuleTypeFromModuleInfoName(string moduleInfoName)
        {
            // "Instrument" maps to Terminal, while "Terminal" and any unrecognised name map to
            // None.
            switch (moduleInfoName)
            {
                case "Instrument":
                    return ModuleType.Terminal;
                case "Terminal":
                    return ModuleType.None;
                case "dDrive":
                    return ModuleType.DDrive;
                case "Burette":
                    return ModuleType.Burette;
                case "Pump":
                    return ModuleType.DPump;
                case "Sensor":
                    return ModuleType.DSens;
                case "Generator Electrode":
                    return ModuleType.GeneratorElectrode;
                case "Coulometer Board":
                    return ModuleType.GeneratorInterface;
                default:
                    return ModuleType.None;
            }
        }

        /// <summary>
        /// Burettes always report the localised not-available text. Other types report the version
        /// of the first cached entry with the given serial; no matching entry, or no cached info,
        /// yields an empty string.
        /// </summary>
        public override string GetSoftwareVersion(ModuleType moduleType, int moduleNumber, string moduleSerialNumber)
        {
            string result = string.Empty;

            try
            {
                if (moduleType == ModuleType.Burette || moduleType == ModuleType.Burette)
                {
                    result = Balance.Properties.Text.NA;
                }
                else
                {
                    result = _instrumentInfo.ModuleInfos.First(x => x.SerialNumber == moduleSerialNumber).SoftwareVersion;
                }
            }
            catch { }

            return result;
        }

        public async override Task<string> GetModuleSerialNumberAsync(ModuleType moduleType, int moduleNumber, System.Threading.CancellationToken cancellationToken)
        {
            string result = string.Empty;

            string modulePropertyAddress;
            // Most types use an indexed serial-number address built from moduleNumber. Terminal
            // uses the main device address and ignores moduleNumber, and unlisted types such as
            // None return empty without a device call.
            switch (moduleType)
            {
                case ModuleType.DDrive:
                    modulePropertyAddress = AquariusConstants.GetDDriveSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.Burette:
                    modulePropertyAddress = AquariusConstants.GetBuretteSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.DSens:
                    modulePropertyAddress = AquariusConstants.GetDSensorSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.DPump:
                    modulePropertyAddress = AquariusConstants.GetDPumpSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.GeneratorElectrode:
                    modulePropertyAddress = AquariusConstants.GetGeneratorElectrodeSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.GeneratorInterface:
                    modulePropertyAddress = AquariusConstants.GetGeneratorInterfaceSerialNumberPropertyAddress(moduleNumber);
                    break;
                case ModuleType.Terminal:
                    modulePropertyAddress = AquariusConstants.MainDeviceSerialNumberPropertyAddress;
                    break;
                default:
                    return result;
            }

            try
            {
                object modeuleSerialNumber = await _deviceCommunication.GetProperty(cancellationToken, modulePropertyAddress);
                // A failed read or a non-string value is swallowed and yields an empty serial; a
                // null value passes through as null.
                result = (string)modeuleSerialNumber;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// The serial counts as registered when the ARM service returns at least one device record
        /// for it. Any exception from the service yields false, so an unreachable service looks the
        /// same as an unknown device.
        /// </summary>
        public async override Task<bool> IsDeviceInDsm(ModuleType moduleType, string serialNumber)
        {
            try
            {
                var devicesDsmData = await _armService.GetDevicesAsync(serialNumber);
                return devicesDsmData.Length > 0;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
