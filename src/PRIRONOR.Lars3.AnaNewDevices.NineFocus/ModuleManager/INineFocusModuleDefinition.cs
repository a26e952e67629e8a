using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager
{
    /// <summary>
    /// Describes one module of a device. IsSelected is the only settable member, so a selection
    /// made in the module selection flow is held on this object.
    /// </summary>
    public interface INineFocusModuleDefinition
    {
        /// <summary>
        /// Gets the module name.
        /// </summary>
        string ModuleName { get; }

        /// <summary>
        /// Gets the module serial number.
        /// </summary>
        string ModuleSerialNumber { get; }

        /// <summary>
        /// Gets the type of the module.
        /// </summary>
        ModuleType ModuleType { get; }

        /// <summary>
        /// Gets the channel of the module.
        /// </summary>
        int ModuleChannel { get; }

        /// <summary>
        /// Gets a value indicating whether [device module is in DSM].
        /// </summary>
        bool ModuleIsInDsm { get; }

        /// <summary>
        /// Gets a value indicating whether [device module is in DSM system].
        /// </summary>
        bool ModuleIsInDsmSystem { get; }

        /// <summary>
        /// Retrieves if pressure sensor is connected or not.
        /// </summary>
        bool PressureSensorIsConnected { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is selected or not.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Reports whether an EasyMix unit is connected to this module.
        /// </summary>
        bool EasyMixIsConnected { get; }

        /// <summary>
        /// Module is connected.
        /// </summary>
        bool ModuleIsConnected { get; }

        /// <summary>
        /// Gets the pSoc software version.
        /// </summary>
        string SoftwareVersion { get; }

        /// <summary>
        /// Gets the moudle hardware id
        /// </summary>
        string ModuleHwId { get; }
    }
}
