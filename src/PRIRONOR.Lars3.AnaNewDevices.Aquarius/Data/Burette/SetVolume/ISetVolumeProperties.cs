using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.Burette.SetVolume
{
    /// <summary>
    /// The volume property of a burette.
    /// </summary>
    public interface ISetVolumeProperties : IDeviceProperties
    {
    }
}
