using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.History;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Balance.History
{
    /// <summary>
    /// The change history of the balance. It is read on <see cref="Start"/>, in service mode where
    /// the balance needs it switched manually.
    /// </summary>
    public class ChangeHistoryActivity : HistoryActivity
    {
        protected readonly IChangeHistoryProvider _historyProvider;
        protected readonly IBalanceModeManager _modeManager;
        protected readonly IBalance _balance;
        protected readonly ICore _core;
        protected readonly IEventNotifier _eventNotifier;

        private ChangeHistoryState _state = ChangeHistoryState.NotRead;

        public ChangeHistoryActivity(IChangeHistoryProvider historyProvider, IBalanceModeManager modeManager, IBalance balance, ICore core, IEventNotifier eventNotifier)
            : base(historyProvider)
        {
            _historyProvider = historyProvider;
            _modeManager = modeManager;
            _balance = balance;
            _core = core;
            _eventNotifier = eventNotifier;
        }

        public override string Name => Text.ChangeHistoryTitle;

        public ChangeHistoryState State
        {
            get { return _state; }
            protected set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(nameof(State));
                }
            }
        }

        /// <summary>
        /// Nothing is read on opening; <see cref="Start"/> reads.
        /// </summary>
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        public virtual async Task Start()
        {
            CancellationToken cancellationToken = CancellationTokenSource.Token;
            try
            {
                if (await _balance.IsManualSwitchingToServiceModeRequired(cancellationToken))
                {
                    await _modeManager.EnsureModeAsync(BalanceMode.Service,
                        state => State = state == BalanceModeManagerState.ApprovalRequired ? ChangeHistoryState.AwaitingApprovedModeSwitch : ChangeHistoryState.SwitchingMode,
                        cancellationToken);
                }

                State = ChangeHistoryState.Reading;
                CurrentTask = _historyProvider.ReadHistoryAsync(cancellationToken);
                await CurrentTask;
                State = ChangeHistoryState.UpToDate;
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
        }
    }
}
