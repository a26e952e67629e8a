/*
 * Reads the balance's service menu lock setting, lets the user change it and writes it back.
 * Activation first switches the balance on. For an approved model in user mode, the read is
 * deferred to OnActivatedAsync, which switches to service mode first; otherwise the lock is read
 * at once. Finish ensures service mode again, writes the chosen lock, records it and restarts the
 * balance. State drives what the view model shows, and HasUnsavedData compares the chosen lock
 * with the one last read.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Base;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Inspection
{
    public class ServiceMenuLockActivity : BaseActivity
    {
        private readonly IBalance _balance;
        private readonly IBalanceModeManager _balanceModeManager;
        private readonly IRecordService _recordService;

        /// <summary>
        /// Value last read from the balance; HasUnsavedData compares ServiceMenuLock against it.
        /// </summary>
        private ServiceMenuLock _currentServiceMenuLock;

        private ServiceMenuLockState _state;

        public override string Name => Properties.Text.ServiceMenuLockTitle;

        /// <summary>
        /// Set through the view model's SelectedIndex. Its setter raises no notification, so code
        /// that reloads it raises one explicitly.
        /// </summary>
        public ServiceMenuLock ServiceMenuLock { get; set; }

        public ServiceMenuLockState State
        {
            get { return _state; }
            set
            {
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged();
            }
        }

        public ServiceMenuLockActivity(IBalance balance, IBalanceModeManager balanceModeManager,
            IRecordService recordService)
        {
            _balance = balance;
            _balanceModeManager = balanceModeManager;
            _recordService = recordService;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Errors from switching the balance on are ignored; only the calls below decide
                // whether activation fails.
                await _balance.SwitchBalanceOnAsync(cancellationToken);
            }
            catch (Exception)
            {
                //ignore
            }

            try
            {
                // The && short-circuits, so the balance mode is queried only for an approved
                // model.
                var isUnlockBalance = await _balance.IsApprovedModel(cancellationToken)
                                      && await _balance.GetBalanceModeAsync(cancellationToken) ==
                                      BalanceMode.User;

                if (isUnlockBalance)
                {
                    // The lock is not read yet; OnActivatedAsync reads it after the mode switch.
                    State = ServiceMenuLockState.AwaitingApprovedModeSwitch;
                }
                else
                {
                    ServiceMenuLock = await _balance.GetServiceMenuLockAsync(cancellationToken);
                    // Both copies get the same value, so HasUnsavedData starts false.
                    _currentServiceMenuLock = ServiceMenuLock;
                    State = ServiceMenuLockState.Ready;
                }
            }
            catch (ConnectorException)
            {
                // Only connector errors become ConnectionRequiredException; others propagate
                // unchanged.
                throw new ConnectionRequiredException();
            }

            // Base activation runs only after the reads above succeed.
            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Does nothing unless activation deferred the read.
                if (State == ServiceMenuLockState.AwaitingApprovedModeSwitch)
                {
                    // The callback maps mode manager progress to SwitchingMode while switching,
                    // and to AwaitingApprovedModeSwitch for any other state.
                    await _balanceModeManager.EnsureModeAsync(BalanceMode.Service,
                        state =>
                        {
                            State = state == BalanceModeManagerState.SwitchingMode
                                ? ServiceMenuLockState.SwitchingMode
                                : ServiceMenuLockState.AwaitingApprovedModeSwitch;
                        }, cancellationToken);
                    ServiceMenuLock = await _balance.GetServiceMenuLockAsync(cancellationToken);
                    _currentServiceMenuLock = ServiceMenuLock;
                    State = ServiceMenuLockState.Ready;
                    // Needed because the ServiceMenuLock setter does not notify; the view model
                    // refreshes its selection on this name.
                    RaisePropertyChanged(nameof(ServiceMenuLock));
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through as is. Every other failure is wrapped, with the
                // instrument busy text as its message.
                throw;
            }
            catch (Exception exception)
            {
                throw new Exception(Properties.Text.InstrumentBusyInstruction, exception);
            }

            await base.OnActivatedAsync(cancellationToken);
        }

        public async Task Finish()
        {
            try
            {
                // Service mode is ensured again before writing, with the same state mapping as in
                // OnActivatedAsync.
                CurrentTask = _balanceModeManager.EnsureModeAsync(BalanceMode.Service,
                    state =>
                    {
                        State = state == BalanceModeManagerState.SwitchingMode
                            ? ServiceMenuLockState.SwitchingMode
                            : ServiceMenuLockState.AwaitingApprovedModeSwitch;
                    }, CancellationTokenSource.Token);

                await CurrentTask;

                State = ServiceMenuLockState.Downloading;
                _recordService.StartRecord(GetType().FullName);

                // Writes the user's selection, not _currentServiceMenuLock.
                CurrentTask = _balance.SetServiceMenuLockAsync(ServiceMenuLock, CancellationTokenSource.Token);
                await CurrentTask;
                var result = new FormattedResult();
                result.AppendTitle(new Title {Key = "Balance:ServiceMenuLockTitle"});
                // The lock is recorded as a translatable key from EnumToTranslatableKey, not as
                // translated text.
                result.AppendParameter(new TranslatableParameter()
                {
                    Key = "Balance:ServiceMenuLockTitle", Value = EnumToTranslatableKey.GetKey(ServiceMenuLock)
                });
                _recordService.AppendPart(result);
                _recordService.FinishRecord();
                // The balance is restarted only after the record is finished.
                await _balance.RestartAsync(CancellationTokenSource.Token, false);
            }
            catch (Exception)
            {
                // Any failure sets Error, so the view shows the failure instruction, then is
                // rethrown to the caller.
                State = ServiceMenuLockState.Error;
                throw;
            }

            // Reached only when every step, including the restart, succeeds.
            Result = ExecutorResult.Passed;
            RaiseCompleted();
        }

        public override bool HasUnsavedData
        {
            // True once the selection differs from the value read from the balance; Finish does
            // not update _currentServiceMenuLock.
            get { return _currentServiceMenuLock != ServiceMenuLock; }
        }
    }
}
