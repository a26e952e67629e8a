/*
 * Brings a balance into a requested BalanceMode, with a recovery path for switching into SICS
 * mode. The first EnsureModeAsync reads the current mode and returns if it already matches.
 * Otherwise it calls SetBalanceModeAsync and reports progress through the stateHandler callback.
 * For SICS it retries after 2-second pauses while the switch throws CommandFailedException. On
 * other failures it polls the balance until it reports the target mode, closing and reopening the
 * core connection at most once per call. The second overload loops, reconnecting the core after
 * each ConnectorException until the switch completes.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
    public class BalanceModeManager : ObservableObject, IBalanceModeManager, ISharedExtension
    {
        /// <summary>
        /// The balance whose mode is read and set; the constructor rejects null.
        /// </summary>
        private readonly IBalance _balance;
        /// <summary>
        /// Used only for the one-time disconnect and reconnect inside the SICS recovery loop; it is
        /// not checked for null.
        /// </summary>
        private ICore _core;

        public BalanceModeManager(IBalance balance, ICore core)
        {
            if (balance == null)
            {
                throw new ArgumentNullException("balance");
            }

            this._balance = balance;
            this._core = core;
        }


        public async Task EnsureModeAsync(BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {
            // Limits the disconnect and reconnect attempt to once per EnsureModeAsync call; later
            // offline polls only wait.
            Boolean tryNewConnection = true;
            BalanceMode currentMode = await _balance.GetBalanceModeAsync(cancellationToken);

            // No command is sent and no state is reported when the balance is already in the
            // target mode.
            if (currentMode == mode)
            {
                return;
            }

            if (mode == BalanceMode.Sics)
            {

                // False on the first pass; set by a CommandFailedException to switch into the
                // retry branch on the next loop turn.
                bool retryCommandFailed = false;

                do
                {
                    try
                    {
                        if (!retryCommandFailed)
                        {
                            // First try
                            stateHandler(BalanceModeManagerState.SwitchingMode);
                            await _balance.SetBalanceModeAsync(mode, cancellationToken);
                            // A first-try success returns at once, skipping the 5000 ms settle
                            // delay at the end.
                            return;
                        }
                        else
                        {
                            // Second try, throw connectorexception if not successful
                            await _balance.SetBalanceModeAsync(mode, cancellationToken);
                            // A retry success clears the flag, so the outer loop exits and the
                            // 5000 ms delay below runs.
                            retryCommandFailed = false;
                        }
                    }
                    catch (CommandFailedException)
                    {
                        // We got a CommandFailedException. This seems to be a bug
                        // within the two port terminals, but they do finally return
                        // in some strange cases e.g after an Axtended term command.
                        retryCommandFailed = true;
                        // If the next retry throws CommandFailedException again, the flag stays
                        // true and the loop repeats, with no upper limit.
                        await Task.Delay(2000, cancellationToken);
                    }
                    catch (Exception)
                    {
                        // Any other failure is treated as the balance dropping off the link while
                        // it switches. The loop below waits for it to come back in the target
                        // mode.
                        stateHandler(BalanceModeManagerState.WaitingForBalanceReconnect);
                        do
                        {
                            try
                            {
                                try
                                {
                                    // A successful probe means the device answers; the 1000 ms
                                    // pause comes before the second probe and mode read below.
                                    await _balance.IsApprovedModel(cancellationToken);
                                    await Task.Delay(1000, cancellationToken);
                                }
                                catch (ConnectorException)
                                {
                                    // Device is still offline, close the old connection
                                    if (tryNewConnection)
                                    {
                                        try
                                        {
                                            // Disconnect and connect each swallow their own
                                            // errors, so a failed disconnect still lets the
                                            // connect be tried.
                                            await _core.DisconnectAsync(cancellationToken);
                                            await Task.Delay(1000, cancellationToken);
                                        }
                                        catch (Exception)
                                        {
                                            // forget it
                                        }
                                        try
                                        {
                                            await _core.ConnectAsync(cancellationToken);
                                            await Task.Delay(5000, cancellationToken);
                                        }
                                        catch (Exception)
                                        {
                                            //forget it
                                        }
                                        // Cleared even if connecting failed, so a device that
                                        // stays offline is only polled from here on.
                                        tryNewConnection = false;
                                    }
                                }
                                // A ConnectorException here is not caught and leaves
                                // EnsureModeAsync. The two-argument overload catches it and
                                // reconnects.
                                await _balance.IsApprovedModel(cancellationToken);
                                // Ends the wait loop once this returns the target mode. Parse and
                                // logic errors are swallowed, leaving currentMode unchanged so
                                // polling continues.
                                currentMode = await _balance.GetBalanceModeAsync(cancellationToken);
                            }
                            catch (ResponseParsingException)
                            {
                                // do nothing
                            }
                            catch (LogicErrorException)
                            {
                                // do nothing
                            }
                        } while (currentMode != mode && !cancellationToken.IsCancellationRequested);
                    }
                } while (retryCommandFailed);

                // Reached after recovery or a retried switch; the caller resumes only after this
                // 5000 ms delay.
                await Task.Delay(5000, cancellationToken);
            }
            else
            {
                // Non-SICS targets get a single attempt with no recovery; any exception goes
                // straight to the caller.
                stateHandler(BalanceModeManagerState.SwitchingMode);
                await _balance.SetBalanceModeAsync(mode, cancellationToken);
            }
        }

        /// <summary>
        /// Repeats the SICS switch until it finishes without a ConnectorException. Other
        /// exceptions, including cancellation, end the loop and reach the caller.
        /// </summary>
        public async Task EnsureModeAsync(ICore core, BalanceMode mode, Action<BalanceModeManagerState> stateHandler, CancellationToken cancellationToken)
        {

            while (true)
            {
                try
                {
                    // Always asks the inner EnsureModeAsync for BalanceMode.Sics.
                    await this.EnsureModeAsync(BalanceMode.Sics, stateHandler, cancellationToken);
                    break;
                }
                catch (ConnectorException)
                {
                    // Disconnects only a connected core before reconnecting, so a core already
                    // dropped goes straight to ReconnectAsync.
                    if (core.CoreState == CoreState.Connected)
                    {
                        await core.DisconnectAsync(cancellationToken);
                    }
                    // CancellationToken.None keeps the reconnect itself uncancellable. The
                    // following 5000 ms delay honours the token, so cancellation exits the loop
                    // there.
                    await core.ReconnectAsync(CancellationToken.None);
                    await Task.Delay(5000, cancellationToken);
                }
            }

        }
    }
}
