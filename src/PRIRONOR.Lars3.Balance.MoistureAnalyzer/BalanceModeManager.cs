/*
 * Brings the balance into a requested mode and does nothing when it is already there. Entering
 * Service unlocks the service command set first; if the switch answers with a syntax error, the
 * mode is polled every 500 ms, reconnecting the core on connection loss, until it matches or the
 * token is cancelled, and every Service path ends with a 5 s pause. Other modes are set directly.
 * Progress goes to the stateHandler callback, which is called without a null check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class BalanceModeManager : ObservableObject, IBalanceModeManager, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private readonly IBalance _balance;
        private readonly ICore _core;

        public BalanceModeManager(IBalance balance, ISicsClient sicsClient, ICore core)
        {
            if (balance == null) throw new ArgumentNullException("balance");
            if (sicsClient == null) throw new ArgumentNullException("sicsClient");
            if (core == null) throw new ArgumentNullException("core");
            _balance = balance;
            _sicsClient = sicsClient;
            _core = core;
        }

        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            BalanceMode currentMode = await _balance.GetBalanceModeAsync(cancellationToken);
            if (currentMode == mode) return;

            if (mode == BalanceMode.Service)
            {
                try
                {
                    // Unlock service command set
                    await ((ISicsProcessor)_sicsClient).UnlockCommandSet(cancellationToken, CommandSet.Service);

                    // Change to service mode
                    stateHandler(BalanceModeManagerState.SwitchingMode);
                    await _balance.SetBalanceModeAsync(mode, cancellationToken, true);
                }
                catch (SyntaxErrorException)
                {
                    // Wait until balance enter service mode
                    stateHandler(BalanceModeManagerState.WaitingForSwitch);
                    // Parsing errors while polling are ignored and retried; a ConnectorException
                    // disconnects first when the core is still Connected, then reconnects with
                    // CancellationToken.None, so the reconnect itself cannot be cancelled.
                    do
                    {
                        // Task.Delay throws OperationCanceledException once the token is
                        // cancelled, so cancellation normally leaves the loop through that
                        // exception rather than through the loop condition.
                        await Task.Delay(500, cancellationToken);

                        try
                        {
                            currentMode = await _balance.GetBalanceModeAsync(cancellationToken);
                        }
                        catch (ResponseParsingException)
                        {
                            //Syntax error maybe raised, check again.  
                        }
                        catch (PRIRONOR.Lars3.Connector.ConnectorException)
                        {
                            //When application hibernate and balance in service mode, wake up needs to reconnect.
                            if (_core.CoreState == CoreState.Connected)
                            {
                                await _core.DisconnectAsync(cancellationToken);
                            }
                            await _core.ReconnectAsync(CancellationToken.None);
                        }
                    }
                    while (currentMode != mode && !cancellationToken.IsCancellationRequested);
                }

                // Wait on SUU software to wake door or get PIN
                await Task.Delay(5000, cancellationToken);
            }
            else
            {
                stateHandler(BalanceModeManagerState.SwitchingMode);
                await _balance.SetBalanceModeAsync(mode, cancellationToken, true);
            }
        }
    }
}
