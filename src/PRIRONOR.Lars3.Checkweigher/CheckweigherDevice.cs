using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Checkweigher
{
    /// <summary>
    /// The connected checkweigher as the core sees it: its identity comes from the device data
    /// that the connector read on connecting.
    /// </summary>
    public class CheckweigherDevice : IDevice, ISharedExtension
    {
        private readonly ICore _core;

        public CheckweigherDevice(ICore core)
        {
            _core = core ?? throw new ArgumentNullException(nameof(core));
        }

        /// <summary>
        /// The device data of the checkweigher connection; InvalidOperationException without one.
        /// </summary>
        private DeviceData.DeviceData DeviceData
        {
            get
            {
                if (!(_core.Connection is CheckweigherConnection connection) || connection.DeviceData == null)
                {
                    throw new InvalidOperationException();
                }

                return connection.DeviceData;
            }
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult("Synerex Alnolor");
        }

        public Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(DeviceData.Model);
        }

        public Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(DeviceData.SerialNumber);
        }

        /// <summary>
        /// The checkweigher asks the user nothing when it connects or disconnects.
        /// </summary>
        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return Task.FromResult<UserInteraction>(null);
        }

        /// <summary>
        /// The checkweigher has no service mode to leave; the login ends when the connection closes.
        /// </summary>
        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return Task.FromResult<UserInteraction>(null);
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
