using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals
{
    /// <summary>
    /// Finds out which sub devices (option boards) the connected instrument carries, for the
    /// peripheral tests that depend on them.
    /// </summary>
    public class SubDeviceDetection
    {
        private readonly IInMotionCommunication _inMotionCommunication;

        public SubDeviceDetection(IInMotionCommunication inMotionCommunication)
        {
            _inMotionCommunication = inMotionCommunication;
        }

        /// <summary>
        /// The number of option board slots (0, 1 or 2) holding a function option board, the board
        /// that drives the cover-up outputs.
        /// </summary>
        public async Task<uint> GetOptionBoardCounter(CancellationTokenSource cancellationTokenSource)
        {
            return await _inMotionCommunication.GetFunctionBoardCounterAsync(cancellationTokenSource.Token);
        }
    }
}
