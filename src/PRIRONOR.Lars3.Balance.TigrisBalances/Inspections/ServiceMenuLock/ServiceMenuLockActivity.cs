/*
 * Reads the balance's service menu lock when the activity starts, lets the caller change the
 * ServiceMenuLock property, and writes it back in Finish. OnActivateAsync switches the balance on,
 * then reads the lock at once unless an approved model sits in service mode. In that case it sets
 * AwaitingApprovedModeSwitch and leaves the read to OnActivatedAsync, which first forces weigh
 * mode through EnsureModeAsync. Finish forces weigh mode again, writes the lock, records the
 * chosen value, restarts the balance and marks the activity Passed. HasUnsavedData compares the
 * property with the value last read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Inspections.ServiceMenuLock
{
    /// <summary>
    /// Perform activity reading and flipping the service menu lock on the balance.
    /// </summary>
    public class ServiceMenuLockActivity : Activity.BaseActivity
    {
        private static readonly ILogger Logger = new PRIRONOR.Lars3.Logging.Logger();
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly ICore _core;

        private readonly IRecordService _recordService;
        /// <summary>
        /// Value last read from the balance; HasUnsavedData compares ServiceMenuLock against this
        /// snapshot.
        /// </summary>
        private PRIRONOR.Lars3.Balance.ServiceMenuLock _currentServiceMenuLock;
        private ServiceMenuLockState _state;

        /// <summary>
        /// Gets the english name of the activity.
        /// </summary>
        public override string Name => Properties.Text.ServiceMenuLockTitle;

        /// <summary>
        /// Gets the current service menu state.
        /// </summary>
        public PRIRONOR.Lars3.Balance.ServiceMenuLock ServiceMenuLock { get; set; }

        /// <summary>
        /// Gets the current high level state.
        /// </summary>
        public ServiceMenuLockState State
        {
            get => _state;
            set
            {
                // Notifies only on a real change, so repeated mode-manager callbacks with the same
                // state raise nothing.
                if (value != _state)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceMenuLockActivity"/> class.
        /// </summary>
        /// <param name="balance">Instance of a type implementing <see cref="IBalance"/>.</param>
        /// <param name="balanceModeManager">Instance of a type implementing <see cref="IBalanceModeManager"/>.</param>
        /// <param name="core">Instance of a type implementing <see cref="ICore"/>.</param>
        /// <param name="recordService">Instance of a type implementing <see cref="IRecordService"/>.</param>
        public ServiceMenuLockActivity(IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IRecordService recordService)
        {
            _balance = balance ?? throw new ArgumentNullException(nameof(balance));
            _balanceModeManager = balanceModeManager ?? throw new ArgumentNullException(nameof(balanceModeManager));
            _core = core ?? throw new ArgumentNullException(nameof(core));
            _recordService = recordService ?? throw new ArgumentNullException(nameof(recordService));
        }


        /// <summary>
        /// Invoked on activity activation before MetaActivities are activated
        /// </summary>  
        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Any exception from switching on is discarded and activation goes on to the reads
            // below.
            try
            {
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
            }

            try
            {
                // GetBalanceModeAsync is queried only for approved models because &&
                // short-circuits; an approved model in service mode gets no read here.
                if (await _balance.IsApprovedModel(cancellationToken) && await _balance.GetBalanceModeAsync(cancellationToken) == BalanceMode.Service)
                {
                    State = ServiceMenuLockState.AwaitingApprovedModeSwitch;
                }
                else
                {
                    ServiceMenuLock = await _balance.GetServiceMenuLockAsync(cancellationToken);
                    // Snapshot taken together with the read, so HasUnsavedData is false until
                    // ServiceMenuLock is changed.
                    _currentServiceMenuLock = ServiceMenuLock;

                    State = ServiceMenuLockState.Ready;
                }
            }
            catch (ConnectorException e)
            {
                // Connector failures are logged and surfaced as ConnectionRequiredException; other
                // exceptions propagate unchanged.
                Logger.Debug(e);
                throw new ConnectionRequiredException();
            }

            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Only the deferred case from OnActivateAsync does work here; in state Ready
                // control goes straight to the base call.
                if (State == ServiceMenuLockState.AwaitingApprovedModeSwitch)
                {
                    await EnsureModeAsync(cancellationToken);
                    ServiceMenuLock = await _balance.GetServiceMenuLockAsync(cancellationToken);
                    _currentServiceMenuLock = ServiceMenuLock;

                    State = ServiceMenuLockState.Ready;
                    // The ServiceMenuLock setter raises no notification itself, so it is raised
                    // here after the late read.
                    RaisePropertyChanged(nameof(ServiceMenuLock));
                }
            }
            catch (OperationCanceledException e)
            {
                Logger.Debug(e);
                throw;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                throw new Exception(Properties.Text.InstrumentBusyInstruction, e);
            }

            await base.OnActivatedAsync(cancellationToken);
        }

        /// <summary>
        /// Method for ensuring the right balance mode before downloading can be started. Switches mode and polls for state auntil the right mode is achieved.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task EnsureModeAsync(CancellationToken cancellationToken)
        {
            // Loops until the mode manager completes; each ConnectorException leads to a reconnect
            // and another attempt, so only success or an exception of another type, including one
            // from the reconnect, leaves the loop.
            while (true)
            {
                try
                {
                    await _balanceModeManager.EnsureModeAsync(BalanceMode.Weigh,
                        state =>
                        {
                            // Mode-manager Ready maps to Ready; any other mode-manager state maps
                            // to AwaitingWeighModeSwitch.
                            State = state == BalanceModeManagerState.Ready
                                ? ServiceMenuLockState.Ready
                                : ServiceMenuLockState.AwaitingWeighModeSwitch;
                        },
                        cancellationToken);
                    break;
                }
                catch (ConnectorException e)
                {
                    Logger.Debug(e);
                    // An errored core is disconnected before reconnecting; the reconnect gets
                    // CancellationToken.None, so the caller's token cannot cut it short.
                    if (_core.CoreState == CoreState.Error)
                    {
                        await _core.DisconnectAsync(cancellationToken);
                    }

                    await _core.ReconnectAsync(CancellationToken.None);
                }
            }
        }

        /// <summary>
        /// Switches to weigh mode, writes the service menu lock, records it and restarts the balance.
        /// </summary>
        public async Task Finish()
        {
            try
            {
                // Each long step is stored in CurrentTask before it is awaited and uses the
                // activity's own CancellationTokenSource; unlike EnsureModeAsync there is no
                // reconnect retry, so a ConnectorException goes straight to the catch.
                CurrentTask = _balanceModeManager.EnsureModeAsync(BalanceMode.Weigh,
                    state =>
                    {
                        State = state == BalanceModeManagerState.Ready
                            ? ServiceMenuLockState.Ready
                            : ServiceMenuLockState.AwaitingWeighModeSwitch;
                    },
                    CancellationTokenSource.Token);
                await CurrentTask;
                State = ServiceMenuLockState.Downloading;

                // The record is opened just before the write and closed only after the result part
                // is appended.
                _recordService.StartRecord(GetType().FullName);
                CurrentTask = _balance.SetServiceMenuLockAsync(ServiceMenuLock, CancellationTokenSource.Token);
                await CurrentTask;

                var result = new FormattedResult();
                result.AppendTitle(new PRIRONOR.Lars3.Record.Title {Key = "Balance:ServiceMenuLockTitle"});
                // Stores a translation key for the chosen enum value rather than display text.
                result.AppendParameter(new TranslatableParameter {Key = "Balance:ServiceMenuLockTitle", Value = EnumToTranslatableKey.GetKey(ServiceMenuLock)});
                _recordService.AppendPart(result);

                _recordService.FinishRecord(null);

                // Runs after FinishRecord, so a failed restart still leaves a finished record
                // while State becomes Error.
                await _balance.RestartAsync(CancellationTokenSource.Token, false);
            }
            catch (Exception)
            {
                // Any failure sets Error and rethrows, so Result and RaiseCompleted are reached
                // only when every step succeeded.
                State = ServiceMenuLockState.Error;
                throw;
            }

            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        /// <inheritdoc/>
        public override bool HasUnsavedData
        {
            get
            {
                // True once ServiceMenuLock differs from the value last read from the balance.
                return !(_currentServiceMenuLock == ServiceMenuLock);
            }
        }
    }
}
