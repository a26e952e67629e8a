/*
 * Wraps an ICore so the core's current connection can be read as an InMotionServiceUsbConnection,
 * while refusing most device queries. Manufacturer, model name, serial number and service-mode
 * interaction calls throw NotSupportedException.
 */
using PRIRONOR.Lars3.AnaNewDevices;
using PRIRONOR.Lars3.Connector;
using System;
using System.Threading;
using System.Threading.Tasks;


namespace PRIRONOR.Lars3.AnaNewDevices.Connectors.InMotionServiceUsbConnector
{
    public class InMotionServiceUsbDevice : IInMotionServiceUsbDevice
    {
        private readonly ICore _core;

        public InMotionServiceUsbConnection Connection
        {
            get
            {
                // The cast runs on every access, so a missing connection or one of another type
                // raises InvalidOperationException instead of returning null.
                var con = _core.Connection as InMotionServiceUsbConnection;
                if (con == null)
                    throw new InvalidOperationException();
                return con;
            }
        }

        public InMotionServiceUsbDevice(ICore core)
        {
            // Rejecting a null core here keeps Connection from ever dereferencing null.
            if (core == null)
            {
                throw new ArgumentNullException("core");
            }

            _core = core;
        }

        public Task<string> GetManufacturerAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<string> GetModelNameAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<string> GetSerialNumberAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<UserInteraction> GetInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            // Returns null rather than a task, so callers have to check for null before awaiting
            // it.
            return null;
        }

        public Task<UserInteraction> GetExitServiceModeInteractionAsync(InteractionTrigger trigger, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task ExecuteInteractionAsync(InteractionTrigger trigger, UserInteraction interaction, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
