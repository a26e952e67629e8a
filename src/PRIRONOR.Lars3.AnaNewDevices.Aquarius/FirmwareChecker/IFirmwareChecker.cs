/*
 * A shared extension that asynchronously answers whether the firmware is version 2 or later.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker
{
    public interface IFirmwareChecker : ISharedExtension
    {
        Task<bool> FirmwareIsV2AndAbove(CancellationToken cancellationToken);
    }
}
