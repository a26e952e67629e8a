using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Connected;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined
{
    /// <summary>
    /// Lists the modules the technician defined for the report (see <see cref="DefinedModulesStore"/>).
    /// While nothing is defined for the connected titrator, the connected modules count as defined.
    /// </summary>
    public abstract class DefinedBaseModuleManager : AquariusBaseModuleManager, IDefinedBaseModuleManager
    {
        private readonly ICore _core;
        private readonly IConnectedModuleManager _connectedModuleManager;
        private List<IModuleData> _definedModules;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefinedBaseModuleManager"/> class.
        /// </summary>
        protected DefinedBaseModuleManager(ICore core, IConnectedModuleManager connectedModuleManager)
        {
            if (core == null) throw new ArgumentNullException(nameof(core));
            if (connectedModuleManager == null) throw new ArgumentNullException(nameof(connectedModuleManager));
            _core = core;
            _connectedModuleManager = connectedModuleManager;
        }

        private string TitratorSerialNumber
        {
            get { return _core.Context?.DsmDevice?.SerialNumber ?? string.Empty; }
        }

        /// <summary>
        /// Reads the current definition and initializes the connected module manager.
        /// </summary>
        public override async Task Initialize(CancellationToken cancellationToken)
        {
            await _connectedModuleManager.Initialize(cancellationToken);
            _definedModules = DefinedModulesStore.Load(TitratorSerialNumber);
        }

        /// <summary>
        /// Gets the defined modules of a type; the connected ones while nothing is defined.
        /// </summary>
        public override async Task<ICollection<IModuleData>> GetModuleNamesAndSerialNumbersAsync(ModuleType moduleType, CancellationToken cancellationToken)
        {
            if (_definedModules == null)
            {
                _definedModules = DefinedModulesStore.Load(TitratorSerialNumber);
            }
            if (_definedModules == null)
            {
                return await _connectedModuleManager.GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken);
            }
            // A defined module that is connected takes its current module number (its position
            // on the titrator) from the connected modules.
            var connected = await _connectedModuleManager.GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken);
            return _definedModules.Where(m => m.ModuleType == moduleType)
                .Select(m =>
                {
                    var current = connected.FirstOrDefault(c => c.SerialNumber == m.SerialNumber);
                    return current == null || current.ModuleNumber == m.ModuleNumber
                        ? m
                        : new ModuleData(m.Name, m.SerialNumber, m.ModuleType, current.ModuleNumber, m.IsInDsm, m.SoftwareVersion);
                })
                .ToList();
        }

        /// <inheritdoc/>
        protected override async Task<int> GetNumberOfModules(ModuleType moduleType, CancellationToken cancellationToken)
        {
            return (await GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken)).Count;
        }

        /// <inheritdoc/>
        protected override async Task<string> GetModuleName(ModuleType moduleType, int moduleNumber, string moduleSerialNumber, CancellationToken cancellationToken)
        {
            var module = (await GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken)).FirstOrDefault(m => m.SerialNumber == moduleSerialNumber);
            return module == null ? string.Empty : module.Name;
        }

        /// <inheritdoc/>
        public override string GetSoftwareVersion(ModuleType moduleType, int moduleNumber, string moduleSerialNumber)
        {
            var module = _definedModules?.FirstOrDefault(m => m.ModuleType == moduleType && m.SerialNumber == moduleSerialNumber);
            return module != null ? module.SoftwareVersion : _connectedModuleManager.GetSoftwareVersion(moduleType, moduleNumber, moduleSerialNumber);
        }

        /// <inheritdoc/>
        public override async Task<string> GetModuleSerialNumberAsync(ModuleType moduleType, int moduleNumber, CancellationToken cancellationToken)
        {
            var modules = (await GetModuleNamesAndSerialNumbersAsync(moduleType, cancellationToken)).ToList();
            return moduleNumber >= 1 && moduleNumber <= modules.Count ? modules[moduleNumber - 1].SerialNumber : string.Empty;
        }

        /// <inheritdoc/>
        public override Task<bool> IsDeviceInDsm(ModuleType moduleType, string serialNumber)
        {
            var module = _definedModules?.FirstOrDefault(m => m.ModuleType == moduleType && m.SerialNumber == serialNumber);
            return Task.FromResult(module != null && module.IsInDsm);
        }

        /// <summary>
        /// Records the software version of a defined module; kept in memory until <see cref="SaveDefinedModules"/>.
        /// </summary>
        public void UpdateSoftwareVersion(ModuleType moduleType, string serialNumber, string newSoftwareVersion)
        {
            foreach (var module in (_definedModules ?? new List<IModuleData>()).Where(m => m.ModuleType == moduleType && m.SerialNumber == serialNumber))
            {
                module.SoftwareVersion = newSoftwareVersion;
            }
        }

        /// <summary>
        /// Stores the defined modules with the recorded software versions; nothing is stored while
        /// nothing is defined.
        /// </summary>
        public void SaveDefinedModules()
        {
            if (_definedModules != null)
            {
                DefinedModulesStore.Save(TitratorSerialNumber, _definedModules);
            }
        }
    }
}
