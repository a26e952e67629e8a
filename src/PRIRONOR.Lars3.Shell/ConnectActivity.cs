using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Shell
{
    /// <summary>
    /// The activity the shell starts once the core is bound to the DSM: it lets the user connect
    /// to a device through the core's connectors. It stays at the bottom of the executor's stack.
    /// </summary>
    public class ConnectActivity : BaseActivity
    {
        private readonly ICore _core;

        public ConnectActivity(ICore core)
        {
            _core = core;
        }

        public override string Name => "Connect";

        public IEnumerable<IConnector> Connectors => _core.Connectors;

        /// <summary>
        /// Connects through the given connector, or through every connector that needs no
        /// configuration when it is null.
        /// </summary>
        public Task ConnectAsync(IConnector connector)
        {
            return connector == null
                ? _core.ConnectAsync(CancellationTokenSource.Token)
                : _core.ConnectAsync(CancellationTokenSource.Token, connector);
        }

        /// <summary>
        /// Loads a device without hardware: the shell then asks which DSM record to load.
        /// </summary>
        public void LoadOffline()
        {
            _core.LoadDeviceOffline();
        }
    }
}
