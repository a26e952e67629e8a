using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DDrive.SerialNumber
{
    /// <summary>
    /// The serial number property of a dDrive.
    /// </summary>
    public interface IDDriveSerialNumber : IDeviceProperties
    {
    }
}
