/*
 * Reads and writes a peripheral's identity over a SICS client. I2 gives the instrument type and
 * model name, I3 gives the software version and Tdnr together, I4 gives the serial number, and
 * XP0304 writes a new serial number. Each getter sends its own command; only the fields of the
 * last I3 reply are kept between calls. The interaction members return null or an already
 * completed task, and RestartAsync sends an Xp0400Command.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Sics = PRIRONOR.Lars3.Sics;
using Balance = PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Peripherals
{
    public class PeripheralInstrumentData : IPeripheralInstrumentData, IDevice, ISharedExtension
    {
        readonly Sics.ISicsClient _sicsClient;

        string _swVersion;
        string _tdnr;

        public PeripheralInstrumentData(Sics.ISicsClient sicsClient)
        {
            if (sicsClient == null) throw new ArgumentNullException(nameof(sicsClient));

            _sicsClient = sicsClient;
        }

        public virtual async Task<string> GetInstrumentType(CancellationToken cancellationToken)
        {
            var cmd = new Sics.SingleStringReadCommand(_sicsClient, "I2");
            return await cmd.ExecuteAsync(cancellationToken);
        }

        public virtual async Task<string> GetSwVersion(CancellationToken cancellationToken)
        {
            await GetSwVersionAndTdnr(cancellationToken);
            return _swVersion;
        }

        /// <summary>
        /// GetSwVersion and GetTdnr each send their own I3 request, so reading both takes two round
        /// trips and the two values may come from different replies.
        /// </summary>
        public virtual async Task<string> GetTdnr(CancellationToken cancellationToken)
        {
            await GetSwVersionAndTdnr(cancellationToken);
            return _tdnr;
        }

        async Task GetSwVersionAndTdnr(CancellationToken cancellationToken)
        {
            var cmd = new Sics.SingleStringReadCommand(_sicsClient, "I3");
            var res = await cmd.ExecuteAsync(cancellationToken);
            // The reply is split at single spaces, so "1.02 30471234" yields version "1.02" and
            // Tdnr "30471234". Extra fields are ignored, and a reply with no space makes split[1]
            // throw IndexOutOfRangeException to the caller.
            var split = res.Split(' ');
            _swVersion = split[0];
            _tdnr = split[1];
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            // Returns a constant without contacting the device.
            return Task.FromResult("Synerex Alnolor");
        }

        /// <summary>
        /// Sends the same I2 command as GetInstrumentType, so both return the same reply; unlike
        /// that method, this one is not virtual.
        /// </summary>
        public async Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            var cmd = new Sics.SingleStringReadCommand(_sicsClient, "I2");
            return await cmd.ExecuteAsync(cancellationToken);
        }

        public async Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            var cmd = new Sics.SingleStringReadCommand(_sicsClient, "I4");
            return await cmd.ExecuteAsync(cancellationToken);
        }

        public Task SetSerialNumberAsync(string serialNumber, CancellationToken cancellationToken)
        {
            var cmd = new Sics.StatusCommand(_sicsClient, "XP0304")
                .AddArgument(serialNumber);
            // Unlike the read commands, this write passes requiresLogon: true.
            return cmd.ExecuteAsync(cancellationToken, requiresLogon: true);
        }

        /// <summary>
        /// A peripheral asks the user nothing when it connects or disconnects.
        /// </summary>
        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return Task.FromResult<UserInteraction>(null);
        }

        /// <summary>
        /// A peripheral has no service mode to leave.
        /// </summary>
        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            return Task.FromResult<UserInteraction>(null);
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            // There is nothing to perform, since both interaction getters return null;
            // Task.FromResult(0) serves as an already completed task.
            return Task.FromResult(0);
        }

        public async Task RestartAsync(CancellationToken cancellationToken)
        {
            try
            {
                // A ConnectorException is swallowed and the method completes normally; any other
                // exception reaches the caller.
                await new Sics.Xp0400Command(_sicsClient)
                    .ExecuteAsync(cancellationToken, requiresLogon: true);
            }
            catch (Connector.ConnectorException)
            {
            }
        }
    }
}
