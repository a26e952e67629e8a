/*
 * Defined module manager for burette calibration that also asynchronously obtains the DDrive
 * serial number and the burette volume, returned as a CalibrationToolType such as
 * ReferenceBurette10ML rather than a number.
 */
using System.Threading;
using System.Threading.Tasks;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleManager.Defined;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Burette.DefineModules.Data
{
    public interface IBuretteCalibrationDefinedModuleManager : IDefinedBaseModuleManager
    {
        Task<CalibrationToolType> GetBuretteVolume(CancellationToken cancellationToken);
        Task<string> GetDDriveSerialNumber(CancellationToken cancellationToken);
    }
}
