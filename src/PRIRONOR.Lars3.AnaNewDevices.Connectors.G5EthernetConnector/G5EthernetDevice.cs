/*
 * Gives device-level access through whatever connection the core holds. The Connection property
 * reads the core on each access, so it follows a connection that a connector set up later.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.ConnectorBaseClasses;


namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector
{
    public class G5EthernetDevice : IG5EthernetDevice
    {
        private readonly ICore _core;

        /// <summary>
        /// Throws InvalidOperationException when the core's connection is null or of another type,
        /// so a ServiceInterfaceConnection must be established before this is used.
        /// </summary>
        public ServiceInterfaceConnection Connection
        {
            get
            {
                if (_core.Connection is ServiceInterfaceConnection connection)
                {
                    return connection;
                }

                throw new InvalidOperationException();
            }
        }

        public G5EthernetDevice(ICore core)
        {
            // A null core is rejected here, so the Connection getter can read it without a null
            // check.
            _core = core ?? throw new ArgumentNullException(nameof(core));
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return null;
        }

        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            throw new NotImplementedException();
        }
    }
}
