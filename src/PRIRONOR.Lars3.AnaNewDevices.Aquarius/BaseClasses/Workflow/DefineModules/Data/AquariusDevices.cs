using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.DSM.Arm.V1;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    /// <summary>
    /// The modules of the titrator by type: the connected modules and the modules DSM lists in the
    /// titrator's system. A connected module is selected when it is part of the system; a module of
    /// the system that is not connected is listed but cannot be selected.
    /// </summary>
    public abstract class AquariusDevices : ObservableObject, IAquariusDevices
    {
        private static readonly Dictionary<ModuleType, string[]> ModelNameParts = new Dictionary<ModuleType, string[]>
        {
            { ModuleType.DDrive, new[] { "dDrive", "DDrive" } },
            { ModuleType.Burette, new[] { "Burette" } },
            { ModuleType.DPump, new[] { "Pump" } },
            { ModuleType.DSens, new[] { "Sens" } },
            { ModuleType.Terminal, new[] { "Terminal" } },
            { ModuleType.GeneratorElectrode, new[] { "Generator Electrode", "Electrode" } },
            { ModuleType.GeneratorInterface, new[] { "Coulometer", "Generator Interface" } }
        };

        private readonly IEnumerable<Device> _dsmDevices;
        private readonly Dictionary<ModuleType, IList<IModuleData>> _connectedModules;
        private readonly ICollection<ModuleType> _moduleTypesToShow;
        private readonly ICollection<ModuleType> _connectedModuleTypesToShow;
        private List<IModuleList> _modules = new List<IModuleList>();

        /// <inheritdoc/>
        public IEnumerable<IModuleList> Modules => _modules;

        /// <inheritdoc/>
        public bool HasErrors => _modules.Any(m => m.IsVisible && m.ItemsHaveErrors);

        /// <inheritdoc/>
        public bool ModuleNotInSystem => _modules.SelectMany(m => m.Items).Any(i => i.IsSelected && !i.IsInSystem);

        /// <inheritdoc/>
        public bool ModuleNotInDsm => _modules.SelectMany(m => m.Items).Any(i => i.IsSelected && !i.IsInDsm);

        /// <summary>
        /// Initializes a new instance of the <see cref="AquariusDevices"/> class.
        /// </summary>
        /// <param name="dsmDevices">The devices of the titrator's system in DSM.</param>
        /// <param name="connectedModules">The connected modules by type.</param>
        /// <param name="moduleTypesToShow">The module types listed.</param>
        /// <param name="connectedModuleTypesToShow">The module types whose connected modules are listed.</param>
        protected AquariusDevices(IEnumerable<Device> dsmDevices, Dictionary<ModuleType, IList<IModuleData>> connectedModules, ICollection<ModuleType> moduleTypesToShow, ICollection<ModuleType> connectedModuleTypesToShow)
        {
            _dsmDevices = (dsmDevices ?? Enumerable.Empty<Device>()).ToList();
            _connectedModules = connectedModules ?? new Dictionary<ModuleType, IList<IModuleData>>();
            _moduleTypesToShow = moduleTypesToShow ?? new List<ModuleType>();
            _connectedModuleTypesToShow = connectedModuleTypesToShow ?? new List<ModuleType>();
        }

        /// <summary>
        /// Builds one list per module type to show.
        /// </summary>
        public void Initialize()
        {
            var modules = new List<IModuleList>();
            foreach (var moduleType in _moduleTypesToShow)
            {
                var items = new List<IAquariusModule>();
                IList<IModuleData> connected;
                if (!_connectedModuleTypesToShow.Contains(moduleType) || !_connectedModules.TryGetValue(moduleType, out connected))
                {
                    connected = new List<IModuleData>();
                }
                var systemDevices = _dsmDevices.Where(d => IsOfType(d, moduleType)).ToList();
                foreach (var module in connected)
                {
                    var inSystem = _dsmDevices.Any(d => d.SerialNumber == module.SerialNumber);
                    items.Add(GetAquariusModule(moduleType, module.Name, module.SerialNumber, module.SoftwareVersion, inSystem, true, module.IsInDsm || inSystem, inSystem));
                }
                foreach (var device in systemDevices.Where(d => connected.All(c => c.SerialNumber != d.SerialNumber)))
                {
                    items.Add(GetAquariusModule(moduleType, device.ModelName, device.SerialNumber, string.Empty, true, false, true, false));
                }
                var list = new ModuleList(moduleType, items);
                list.PropertyChanged += List_PropertyChanged;
                modules.Add(list);
            }
            _modules = modules;
            RaisePropertyChanged(nameof(Modules));
        }

        /// <summary>
        /// Creates the module entry of the overview.
        /// </summary>
        protected abstract IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected);

        private static bool IsOfType(Device device, ModuleType moduleType)
        {
            string[] parts;
            var name = device.ModelName ?? string.Empty;
            return ModelNameParts.TryGetValue(moduleType, out parts) && parts.Any(p => name.IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private void List_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasErrors));
            RaisePropertyChanged(nameof(ModuleNotInSystem));
            RaisePropertyChanged(nameof(ModuleNotInDsm));
        }
    }
}
