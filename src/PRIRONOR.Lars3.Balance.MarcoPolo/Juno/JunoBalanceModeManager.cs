/*
 * Brings the balance into a requested mode and reports progress through a caller-supplied
 * callback. Switching to weighing first tries to unlock a command set. If the balance rejects that
 * with a syntax error, the method stops sending commands. It then polls the mode every half
 * second, reconnecting through ICore after errors, until the mode matches or the 300-second
 * deadline held in _startTime passes.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    using PRIRONOR.Lars3.Sics;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class JunoBalanceModeManager : ObservableObject, IBalanceModeManager, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;
        private readonly IBalance _balance;
        private readonly ICore _core;
        /// <summary>
        /// Holds the polling deadline, not a start time, and is overwritten on every call that
        /// enters the wait loop.
        /// </summary>
        private DateTime _startTime;

        public JunoBalanceModeManager(IBalance balance, ISicsClient sicsClient, ICore core)
        {
            if (balance == null)
            {
                throw new ArgumentNullException("balance");
            }

            _core = core;
            _balance = balance;
            _sicsClient = sicsClient;
        }

        /// <summary>
        /// The method returns normally when the deadline passes even if the mode was never reached,
        /// so a normal return does not prove the mode changed.
        /// </summary>
        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            var currentMode = await _balance.GetBalanceModeAsync(cancellationToken);

            if (currentMode == mode)
            {
                //Do nothing if balance is already in this mode.
                return;
            }
            else if (mode == BalanceMode.Weighing)
            {
                // The client must also implement ISicsProcessor; otherwise the cast throws
                // InvalidCastException, which this block does not catch.
                try
                {
                    //Check if this command is supported
                    await ((ISicsProcessor)_sicsClient).UnlockCommandSet(cancellationToken, CommandSet.BalanceErrorWarningInformationQuery);

                    stateHandler(BalanceModeManagerState.SwitchingToWeighingMode);
                    // A SyntaxErrorException from this call also lands in the catch below and
                    // starts the wait loop.
                    await _balance.SetBalanceModeAsync(mode, cancellationToken);
                }
                catch (SyntaxErrorException)
                {
                    //This command is not supported, wait for the balance to reach the requested mode
                    stateHandler(BalanceModeManagerState.SentResetInTennsMode);
                    
                    // give up if the balance does not respond within 300 seconds
                    _startTime = DateTime.Now.AddSeconds(300);
                    var remaining = _startTime - DateTime.Now;
                    // With a 500 ms delay per pass, the loop makes at most about 600 polls. A
                    // cancelled token makes Task.Delay throw, which ends the method.
                    while (remaining.TotalSeconds >= 0)
                    {
                        await Task.Delay(500, cancellationToken);
                        try
                        {
                            // When a read fails, currentMode keeps its previous value, so the
                            // check below compares a stale mode until a read succeeds.
                            currentMode = await _balance.GetBalanceModeAsync(cancellationToken);
                        }
                        catch (ResponseParsingException)
                        {
                            // This exception is thrown if reset is in progress.
                        }
                        catch (Exception)
                        {
                            try
                            {
                                // Reconnect on any error
                                await _core.ReconnectAsync(cancellationToken);
                            }
                            catch (Exception)
                            {
                                // Keep trying
                            }
                        }

                        if (currentMode == mode)
                        {
                            break;
                        }

                        remaining = _startTime - DateTime.Now;
                    }
                }
            }
            else
            {
                // Any other target mode is set directly, reporting the same
                // SwitchingToWeighingMode state as the weighing branch.
                stateHandler(BalanceModeManagerState.SwitchingToWeighingMode);
                await _balance.SetBalanceModeAsync(mode, cancellationToken);
            }
        } 
    }
}
