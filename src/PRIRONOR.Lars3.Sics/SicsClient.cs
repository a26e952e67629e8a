using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Connector;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// The SICS client of a loaded balance: it sends every command over the core's current
    /// <see cref="SicsConnection"/>, so it stays valid when the balance is reconnected.
    /// </summary>
    public class SicsClient : ISicsClient, ISicsProcessor, ISharedExtension
    {
        private readonly ICore _core;

        public SicsClient(ICore core)
        {
            _core = core;
        }

        public Task ExecuteCommandAsync(SicsCommand command, CancellationToken cancellationToken, bool requiresExclusiveAccess = false,
            bool useInterlock = false, bool wait = true, bool requiresLogon = false)
        {
            return Processor.ExecuteCommandAsync(command, cancellationToken, requiresExclusiveAccess, useInterlock, wait, requiresLogon);
        }

        public Task<T> ExecuteSingleReadCommand<T>(string command, bool requiresExclusiveAccess, CancellationToken cancellationToken)
        {
            return Processor.ExecuteSingleReadCommand<T>(command, requiresExclusiveAccess, cancellationToken);
        }

        public Task UnlockCommandSet(CancellationToken cancellationToken, CommandSet commandSet)
        {
            return Processor.UnlockCommandSet(cancellationToken, commandSet);
        }

        private SicsProcessor Processor
        {
            get
            {
                var connection = _core.Connection as SicsConnection;
                if (connection == null)
                {
                    throw new ConnectorException("No SICS balance is connected.");
                }

                return connection.Processor;
            }
        }
    }
}
