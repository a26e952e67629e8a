using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data
{
    /// <summary>
    /// A module as the system overview shows it: whether it is connected, part of the titrator's
    /// system in DSM, registered in DSM, and whether it is selected for the report.
    /// </summary>
    public class AquariusModule : ObservableObject, IAquariusModule
    {
        private string _softwareVersion;
        private bool _isSelected;

        /// <summary>Gets the type of the module.</summary>
        public ModuleType ModuleType { get; }

        /// <inheritdoc/>
        public string ModelName { get; }

        /// <inheritdoc/>
        public string SerialNumber { get; }

        /// <inheritdoc/>
        public string SoftwareVersion
        {
            get { return _softwareVersion; }
            set
            {
                if (value != _softwareVersion)
                {
                    _softwareVersion = value;
                    RaisePropertyChanged(nameof(SoftwareVersion));
                }
            }
        }

        /// <inheritdoc/>
        public bool IsInSystem { get; }

        /// <inheritdoc/>
        public bool IsConnected { get; }

        /// <inheritdoc/>
        public bool IsInDsm { get; }

        /// <summary>
        /// Gets or sets whether the module is selected; a module that is not enabled cannot be selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value != _isSelected && (IsEnabled || !value))
                {
                    _isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>Gets whether several modules of this type may be selected; true by default.</summary>
        public virtual bool IsMultipleSelectionAllowed => true;

        /// <summary>Gets whether the module must be selected; false by default.</summary>
        public virtual bool IsMandatory => false;

        /// <summary>Gets whether the module can be selected: only a connected module can.</summary>
        public virtual bool IsEnabled => IsConnected;

        /// <summary>
        /// Initializes a new instance of the <see cref="AquariusModule"/> class.
        /// </summary>
        public AquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion, bool isInSystem, bool isConnected, bool isInDsm, bool isSelected)
        {
            ModuleType = moduleType;
            ModelName = modelName;
            SerialNumber = serialNumber;
            _softwareVersion = softwareVersion;
            IsInSystem = isInSystem;
            IsConnected = isConnected;
            IsInDsm = isInDsm;
            _isSelected = isSelected;
        }

        /// <summary>
        /// Initializes a new instance of a module that is connected and in DSM but not selected.
        /// </summary>
        public AquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
            : this(moduleType, modelName, serialNumber, softwareVersion, false, true, true, false)
        {
        }
    }
}
