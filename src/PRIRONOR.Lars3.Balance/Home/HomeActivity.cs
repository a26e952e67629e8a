/*
 * Keeps a balance state refreshed while the core's connection comes and goes, and records the
 * connect and disconnect events. On activation it subscribes to core state changes, checks the
 * current state and refreshes content unless the core is disconnected. After the first successful
 * refresh it writes a single "Base:Connect" record. A disconnect sets a flag so that the next
 * Connected notification triggers a refresh. The closing handler set in the constructor refreshes
 * and writes "Base:Disconnect" if the core is still connected, and deactivation removes the
 * state-change subscription.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Home
{
    public class HomeActivity : BaseActivity
    {
        private static readonly ILogger Logger = new Logger();
        private readonly BalanceState _balanceState;

        private readonly ICore _core;

        /// <summary>
        /// Set whenever the core is seen as Disconnected. It is cleared only after a refresh on
        /// reconnection succeeds, so a failed refresh is tried again on the next Connected
        /// notification.
        /// </summary>
        private bool _requiresUpdateWhenReconnected;
        private bool _isUpdated;
        /// <summary>
        /// Guards the "Base:Connect" record so it is written once per instance, after the first
        /// UpdateContent that completes.
        /// </summary>
        private bool _connectRecordCreated;

        public override string Name => "";

        public BalanceState BalanceState => _balanceState;

        public bool IsConnected => _core.CoreState == CoreState.Connected;

        public bool IsUpdated
        {
            get
            {
                return _isUpdated;
            }
            protected set
            {
                _isUpdated = value;
                RaisePropertyChanged(nameof(IsUpdated));
            }
        }


        public HomeActivity(ICore core, BalanceState balanceState)
        {
            _core = core;
            _balanceState = balanceState;
            // Closing the context now goes through ClosingHandler, which runs only its connected
            // branch; in any other core state closing does nothing here.
            _core.Context.ClosingHandler = ClosingHandler;
        }

        private async Task ClosingHandler(CancellationToken cancellationToken)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                await BalanceState.UpdateState(cancellationToken);
                BalanceState.CreateRecord("Base:Disconnect");
            }
        }

        /// <summary>
        /// This is an async void event handler, so an exception cannot reach the code that raised
        /// the event; it is logged here instead.
        /// </summary>
        private async void _core_CoreStateChanged(object sender, EventArgs e)
        {
            try
            {
                await CheckCoreState();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private async Task CheckCoreState()
        {
            if (_core.CoreState == CoreState.Disconnected)
            {
                _requiresUpdateWhenReconnected = true;
            }
            else if (_core.CoreState == CoreState.Connected && _requiresUpdateWhenReconnected)
            {
                try
                {
                    await UpdateContent(CancellationTokenSource.Token);
                    _requiresUpdateWhenReconnected = false;
                }
                catch (Exception ex)
                {
                    IsUpdated = false;
                    Logger.Error("Updating content threw an exception", ex);
                }
            }

            // Raised on every path, including states that are neither Connected nor Disconnected,
            // so the view rereads the connection flag after any change.
            RaisePropertyChanged(nameof(IsConnected));
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            _core.CoreStateChanged += _core_CoreStateChanged;

            try
            {
                await CheckCoreState();

                // Any state other than Disconnected, not only Connected, leads to a content update
                // here.
                if (_core.CoreState != CoreState.Disconnected)
                {
                    await UpdateContent(cancellationToken);
                }
                else
                {
                    // Activated while disconnected after an earlier successful connect: IsUpdated
                    // is cleared and a disconnect record is written. Clearing IsUpdated keeps a
                    // second activation in the same state from recording it again.
                    if (_connectRecordCreated && IsUpdated)
                    {
                        IsUpdated = false;
                        BalanceState.CreateRecord("Base:Disconnect");
                    }
                }
            }
            catch (Exception ex)
            {
                IsUpdated = false;
                Logger.Error("Updating content threw an exception", ex);
            }
        }

        protected override void OnDeactivate()
        {
            _core.CoreStateChanged -= _core_CoreStateChanged;
        }

        public async Task UpdateContent(CancellationToken cancellationToken)
        {
            Logger.Debug("Starting home activity content update");

            // IsUpdated and the connect record follow only a completed UpdateState; if it throws,
            // neither changes and the caller's catch handles the error.
            await this.BalanceState.UpdateState(cancellationToken);
            IsUpdated = true;
            RaiseAllPropertiesChanged();

            if (!_connectRecordCreated)
            {
                BalanceState.CreateRecord("Base:Connect");
                _connectRecordCreated = true;
            }
        }

    }
}
