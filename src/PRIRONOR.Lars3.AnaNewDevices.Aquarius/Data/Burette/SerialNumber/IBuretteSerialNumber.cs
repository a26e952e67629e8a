using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SerialNumber
{
    /// <summary>
    /// The serial number property of a burette (glass).
    /// </summary>
    public interface IBuretteSerialNumber : IDeviceProperties
    {
    }
}
