/*
 * A device extension that reaches the RS-232 connection through the core it is created with. Its
 * Connection property casts the core's current connection on each access. It throws
 * InvalidOperationException when the core holds no connection of that type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceRs232Connector
{
    public class InMotionServiceRs232Device : IInMotionServiceRs232Device, IDevice, ISharedExtension
    {
        private readonly ICore _core;

        /// <summary>
        /// This is evaluated fresh every time, so it follows whatever connection the core holds at
        /// that moment.
        /// </summary>
        public InMotionServiceRs232Connection Connection
        {
            get
            {
                var inMotionServiceRs232Connection = _core.Connection as InMotionServiceRs232Connection;
                if (inMotionServiceRs232Connection == null)
                    throw new InvalidOperationException();
                return inMotionServiceRs232Connection;
            }
        }

        /// <summary>
        /// The core is the only state this device keeps, so a null core is rejected at
        /// construction.
        /// </summary>
        public InMotionServiceRs232Device(ICore core)
        {
            if (core == null)
                throw new ArgumentNullException(nameof(core));
            _core = core;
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
