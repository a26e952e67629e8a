/*
 * Runs the serial-number step for a pH meter. On activation it reads the serial number the
 * instrument reports into CurrentMainSerialNumber and seeds the editable MainSerialNumber from the
 * context's DSM device. Finish writes MainSerialNumber to the device and creates a record. State
 * then moves from Initial or Changed through ChangingSerialNumber to SerialNumberChanged on
 * success, or back to Changed on failure. Editing the number while in Changed clears the error and
 * returns to Initial.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;

using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

// ReSharper disable once RedundantNameQualifier
namespace PRIRONOR.Lars3.Ana.pHMeter.Inspection
{
    // ReSharper disable once IdentifierTypo
    public class SerialNumberActivity : SerialNumberBaseActivity
    {

        public override string MainSerialNumber
        {
            get { return base.MainSerialNumber; }
            set
            {
                // The state check runs after the base setter. If the state is Changed, for example
                // after a rejected write, it is reset to Initial with no error, so the view model
                // stops showing its error instruction.
                base.MainSerialNumber = value;

                // ReSharper disable once RedundantCheckBeforeAssignment
                if (State == SerialNumberState.Changed)
                {
                    ErrorState = ErrorState.None;
                    State = SerialNumberState.Initial;
                }
            }
        }

        public SerialNumberActivity(ICore core, IBalance balance, IBalanceModeManager modeManager, IpHMeterDevice device, IRecordService recordService)
            : base(core, balance, modeManager, recordService)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            _device = device;
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // A connector failure becomes ConnectionRequiredException. An ArgumentException is
            // swallowed, so activation completes with whatever was assigned before it. Any other
            // exception is rethrown with the instrument-busy text as its message and the original
            // as its inner exception.
            try
            {
                CurrentMainSerialNumber = await _device.GetSerialNumberAsync(cancellationToken);

                MainSerialNumber = _core.Context.DsmDevice.SerialNumber;
            }
            catch (PRIRONOR.Lars3.Connector.ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (ArgumentException)
            {
            }
            catch (Exception e)
            {
                throw new Exception(PRIRONOR.Lars3.Balance.Properties.Text.InstrumentBusyInstruction, e);
            }
        }

        protected override Task SwitchBalanceMode(CancellationToken cancellationToken)
        {
            // Returns an already completed task in place of the base step, so no balance mode
            // change is sent to this device.
            return Task.FromResult(0);
        }

        public override async Task Finish()
        {
            // Finish is accepted from Initial or Changed, which allows a retry after a failed
            // write. Any other state throws, including ChangingSerialNumber while a write is still
            // running.
            if (State != SerialNumberState.Initial && State != SerialNumberState.Changed)
            {
                throw new InvalidOperationException();
            }

            try
            {
                State = SerialNumberState.ChangingSerialNumber;
                await _device.SetSerialNumberAsync(MainSerialNumber, CancellationTokenSource.Token);
                CreateRecord();

                Result = ExecutorResult.Passed;
                State = SerialNumberState.SerialNumberChanged;

                RaiseCompleted();
            }
            catch (Sics.CommandFailedException e)
            {
                // A command the device rejects leaves State at Changed with ErrorState Rejected,
                // which the view model shows as an invalid serial number; the exception is not
                // rethrown.
                logger.Error(e.Message);
                ErrorState = ErrorState.Rejected;
                State = SerialNumberState.Changed;
            }
            catch (PRIRONOR.Lars3.Connector.ConnectorException e)
            {
                // The state is restored before the connector failure is rethrown to the caller.
                logger.Error(e.Message);
                ErrorState = ErrorState.ConnectionProblem;
                State = SerialNumberState.Changed;

                throw;
            }
            catch (Exception e)
            {
                // Other failures are logged and return State to Changed without touching
                // ErrorState.
                logger.Error(e.Message);
                State = SerialNumberState.Changed;
            }
        }

        // ReSharper disable once IdentifierTypo
        private static Logger logger = new Logger();

        private IpHMeterDevice _device;
    }
}
