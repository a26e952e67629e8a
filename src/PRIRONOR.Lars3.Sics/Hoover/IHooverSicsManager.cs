using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics.Hoover
{
    /// <summary>
    /// The SICS side of a Hoover run: it takes over the interface of the connected balance,
    /// starts and stops the stream of raw measurement frames, hands the received bytes to the
    /// attached listeners and moves weights and draft shield meanwhile. Afterwards the balance is
    /// given back to its original connection.
    /// </summary>
    public interface IHooverSicsManager
    {
        /// <summary>
        /// The SICS client of the run: on the taken-over interface between ConnectAsync and
        /// ReconnectToOriginalInterfaceAsync, else that of the balance's own connection.
        /// </summary>
        ISicsClient InternalSicsProcessor { get; }

        /// <summary>
        /// Takes over the interface of the connected balance; false when that fails.
        /// </summary>
        Task<bool> ConnectAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Closes the taken-over interface and reconnects the balance's own connection; false when
        /// that fails.
        /// </summary>
        Task<bool> ReconnectToOriginalInterfaceAsync(CancellationToken cancellationToken);

        void AttachReplyListener(IHooverReplyListener listener);

        void DetachListener(IHooverReplyListener listener);

        /// <summary>
        /// Starts the stream of frames of the given channels (bit set).
        /// </summary>
        Task StartHooveringAsync(int channels, CancellationToken cancellationToken);

        Task StopHooveringAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Lifts all internal weights off the load cell.
        /// </summary>
        Task MoveInternalWeightUpAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Puts all internal weights on the load cell.
        /// </summary>
        Task MoveInternalWeighDownAsync(CancellationToken cancellationToken);

        Task MoveInternalFirstWeighDownAsync(CancellationToken cancellationToken);

        Task MoveInternalSecondWeighDownAsync(CancellationToken cancellationToken);

        Task OpenWindshieldAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Opens the draft shield in the given door mode (the raw value of the draft shield
        /// command).
        /// </summary>
        Task OpenWindshieldRAndDModeAsync(int doorMode, CancellationToken cancellationToken);

        Task CloseWindshieldAsync(CancellationToken cancellationToken);

        Task Beep(int count, CancellationToken cancellationToken);

        /// <summary>
        /// Routes the following commands to the device with the given address (" -1" routes
        /// back to the balance itself).
        /// </summary>
        Task RouteAsync(string deviceId, CancellationToken cancellationToken);
    }
}
