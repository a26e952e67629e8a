/*
 * Keeps trying to put the balance into the requested mode, recovering from connection failures
 * along the way. Each ConnectorException from the base mode logic disconnects the core if it is
 * connected, reconnects it and starts the attempt again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt
{
    public class BalanceModeManager : TigrisBalances.BalanceModeManager
    {
        public BalanceModeManager(IBalance balance)
            : base(balance)
        {
        }

        /// <summary>
        /// The loop has no attempt limit; it ends on success or on any exception other than
        /// ConnectorException.
        /// </summary>
        public override async Task EnsureModeAsync(ICore core, BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            while (true)
            {
                try
                {
                    await EnsureModeAsync(mode, stateHandler, cancellationToken);
                    break;
                }
                catch (ConnectorException)
                {
                    if (core.CoreState == CoreState.Connected)
                        await core.DisconnectAsync(cancellationToken);
                    // Reconnects with CancellationToken.None, so the caller's token cannot stop
                    // the reconnect itself.
                    await core.ReconnectAsync(CancellationToken.None);
                }
            }
        }
    }
}
