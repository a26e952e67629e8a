using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lance.Platform.Services;

namespace PRIRONOR.Lars3.Ana
{
    /// <summary>
    /// An instrument reached over USB through its service platform: it is put into service mode,
    /// serviced on its own terminal, and hands over the reports of the service.
    /// </summary>
    public interface IAnaUsbDevice : IDevice, ISharedExtension
    {
        Task CloseAsync(CancellationToken cancellationToken);

        Task<bool> EnterServiceAsync(CancellationToken cancellationToken, string userName);

        Task<bool> LeaveServiceAsync(CancellationToken cancellationToken);

        Task<ServiceState> GetServiceStateAsync(CancellationToken cancellationToken);

        /// <summary>
        /// File names of the reports the service produced.
        /// </summary>
        Task<string[]> GetListOfReportsAsync(CancellationToken cancellationToken);

        Task<string> GetPropertyAsync(CancellationToken cancellationToken, string path);

        Task<byte[]> GetFileAsync(CancellationToken cancellationToken, string fileName);

        Task UpdateContentAsync(CancellationToken cancellationToken);
    }
}
