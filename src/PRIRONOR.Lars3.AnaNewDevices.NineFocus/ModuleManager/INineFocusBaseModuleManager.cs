using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;

using ServiceInterface;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager
{
    /// <summary>
    /// Module queries for a device. The bool checks take no instrument argument, so they depend on
    /// state held by the implementation, not on a value passed in.
    /// </summary>
    public interface INineFocusBaseModuleManager : IUniqueExtension
    {
        /// <summary>
        /// Loads the modules overview.
        /// </summary>
        /// <param name="instrumentInfo">Instrument information</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>The device modules.</returns>
        Task<List<INineFocusModuleDefinition>> GetModulesOverViewAsync(IInstrumentInfo instrumentInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Determines whether the module type is connected to the device.
        /// </summary>
        /// <param name="moduleType">The module type.</param>
        /// <returns>If the moduleType is connected or not.</returns>
        bool IsModuleTypeConnected(ModuleType moduleType);

        /// <summary>
        /// Determines whether the optional module is connected to the device.
        /// </summary>
        /// <returns>If the module is connected or not.</returns>
        bool IsOptionalModuleConnected();

        /// <summary>
        /// Determines whether the optional DMM module is connected to the device.
        /// </summary>
        /// <returns>If the module is connected or not.</returns>
        bool IsOptionalDmmModuleConnected();

        /// <summary>
        /// Returns every connected module of the given type as a list, unlike
        /// IsModuleTypeConnected, which only answers yes or no.
        /// </summary>
        List<INineFocusModuleDefinition> GetListOfModuleTypeConnected(ModuleType moduleType);

        /// <summary>
        /// Retrieves the base unit module definition.
        /// </summary>
        INineFocusModuleDefinition GetBaseUnitModuleDefinition();
    }
}
