/*
 * Drives the connect step for the checkweigher. It finds the checkweigher connector among the
 * core's connectors and exposes that connector's LAN configuration and the core state. While
 * active, it listens for core state changes: reaching Connected completes the activity, and every
 * change is re-announced as a CoreState property change for the view model. Connect saves the
 * configuration, then asks the core to connect through this connector.
 */
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Checkweigher.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// Connects to the device.
    /// </summary>
    public class CheckweigherConnectorActivity : BaseActivity
    {
        private readonly CheckweigherConnector _connector;
        private readonly ICore _core;
        public CheckweigherConnectorActivity(ICore core)
        {
            _core = core;
            // Single throws unless exactly one connector has this runtime type name. The as-cast
            // yields null when that type is not this CheckweigherConnector, and that case becomes
            // InvalidOperationException.
            _connector = _core.Connectors.Single(c => c.GetType().Name == "CheckweigherConnector") as CheckweigherConnector;
            if (_connector == null)
            {
                throw new InvalidOperationException();
            }
        }

        /// <inheritdoc />
        public override string Name => CheckweigherConnectorText.ConnectToCheckweigher;

        /// <summary>
        /// Gets the state of the Core
        /// </summary>
        public CoreState CoreState => _core.CoreState;

        /// <summary>
        /// LAN configuration
        /// </summary>
        public LanConfiguration Configuration => _connector.Configuration as LanConfiguration;

        /// <inheritdoc />
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Subscribing only while active means an inactive activity never completes or raises
            // property changes.
            _core.CoreStateChanged += _core_CoreStateChanged;
            return base.OnActivateAsync(cancellationToken);
        }

        /// <inheritdoc />
        protected override void OnDeactivate()
        {
            _core.CoreStateChanged -= _core_CoreStateChanged;
            base.OnDeactivate();
        }

        private void _core_CoreStateChanged(object sender, EventArgs e)
        {
            if (_core.CoreState == CoreState.Connected)
            {
                RaiseCompleted();
            }
            RaisePropertyChanged(nameof(CoreState));
        }

        /// <summary>
        /// Connect to the device.
        /// </summary>
        public async Task Connect()
        {
            // The configuration is saved before connecting, so the entered host and paths are kept
            // even if the connection then fails.
            Configuration.Save();
            await _core.ConnectAsync(CancellationToken.None, _connector);
        }
    }
}
