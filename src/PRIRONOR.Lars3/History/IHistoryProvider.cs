using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.History
{
    /// <summary>
    /// Source of a history list; ReadHistoryAsync replaces the items.
    /// </summary>
    public interface IHistoryProvider
    {
        ObservableCollection<IHistoryItem> HistoryItems { get; }

        Task ReadHistoryAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// The service history of the loaded device from the device database; the records of its
    /// entries can be downloaded to show their details.
    /// </summary>
    public interface IDeviceHistoryProvider : IHistoryProvider
    {
        bool HasDetails(DeviceHistoryItem item);

        Task DownloadDetails(DeviceHistoryItem item);
    }
}
