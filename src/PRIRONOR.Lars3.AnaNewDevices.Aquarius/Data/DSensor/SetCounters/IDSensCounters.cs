using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.DSensor.SetCounters
{
    /// <summary>
    /// The counters of a dSens, read and set on the device.
    /// </summary>
    public interface IDSensCounters : IDeviceProperties
    {
    }
}
