using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.Counters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity.Data
{
    /// <summary>
    /// A single counter whose display name is looked up by text id.
    /// </summary>
    public interface IStatusAndStatisticsCounters : IDeviceProperties, IUniqueExtension
    {
        // The TextId of the textual representation of the Name property.
        string NameTextId { get; }
    }
}
