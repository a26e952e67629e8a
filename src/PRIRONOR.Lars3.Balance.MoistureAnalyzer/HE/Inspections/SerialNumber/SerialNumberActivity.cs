/*
 * Writes the serial number held for the device in the core context into the bridge of an HE
 * balance, then records it. On activation it reads the instrument's current serial number into
 * CurrentMainSerialNumber and copies the context value into MainSerialNumber. During activation,
 * connection failures become ConnectionRequiredException. Finish runs only from the initial or
 * error state: it switches the balance mode, writes MainSerialNumber to the bridge, restarts the
 * balance, creates the record, and marks the activity Passed and Completed. HasUnsavedData stays
 * true while a run is unfinished or while MainSerialNumber differs from the context value.
 */
using System;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.SerialNumber
{
    public class SerialNumberActivity : SerialNumberBaseActivity
    {
        public SerialNumberActivity(ICore core, IBalance balance, IBalanceModeManager modeManager,
            IRecordService recordService)
        : base(core, balance, modeManager, recordService)
        {
        }


        protected override async Task OnActivateAsync(System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // The instrument is read first; if this call throws, MainSerialNumber is not
                // copied from the context.
                CurrentMainSerialNumber = await _balance.GetSerialNumberAsync(cancellationToken);
                MainSerialNumber = _core.Context.DsmDevice.SerialNumber;
            }
            catch (ConnectorException)
            {
                // Connector failures become ConnectionRequiredException. An ArgumentException ends
                // activation quietly with whatever values were already set. Any other failure is
                // wrapped, with the instrument-busy instruction text as its message.
                throw new ConnectionRequiredException();
            }
            catch (ArgumentException)
            {
            }
            catch (Exception exception)
            {
                throw new Exception(Text.InstrumentBusyInstruction, exception);
            }
        }

        public override async Task Finish()
        {
            // A retry after Error is allowed, but calling Finish after Completed throws
            // InvalidOperationException.
            if (State != SerialNumberState.Initliaize &&
                State != SerialNumberState.Error)
            {
                throw new InvalidOperationException();
            }
            try
            {
                await SwitchBalanceMode(CancellationTokenSource.Token);

                State = SerialNumberState.SetSerialValue;
                // The cast requires _balance to implement IModularBalance. If it does not, the
                // InvalidCastException reaches the general catch and State becomes Error.
                CurrentTask = ((IModularBalance)_balance).SetBridgeSerialNumberAsync(MainSerialNumber, CancellationTokenSource.Token);
                await CurrentTask;

                // The restart comes after the write, and the record is created only after both
                // have succeeded.
                CurrentTask = _balance.RestartAsync(CancellationTokenSource.Token, false);
                await CurrentTask;

                CreateRecord();
                Result = ExecutorResult.Passed;
                State = SerialNumberState.Completed;
                RaiseCompleted();
            }
            catch (ConnectorException exception)
            {
                // Connector errors also set ErrorState and are rethrown to the caller.
                BaseLogger.Error(exception.Message);
                ErrorState = ErrorState.ConnectorException;
                State = SerialNumberState.Error;
                throw;
            }
            catch (Exception exception)
            {
                // Other errors are only logged and set State to Error, so the caller sees no
                // exception.
                BaseLogger.Error(exception.Message);
                State = SerialNumberState.Error;
            }
        }

        public override bool HasUnsavedData
        {
            get
            {
                // For example, after a Completed run where the context serial number equals
                // MainSerialNumber, this returns false.
                return ((State != SerialNumberState.Initliaize) && (State != SerialNumberState.Completed)) || (_core.Context.DsmDevice.SerialNumber != MainSerialNumber);
            }
        }

        /// <summary>
        /// Opens, fills and closes a record in one call, with MainSerialNumber stored as the bridge
        /// serial number.
        /// </summary>
        protected override void CreateRecord()
        {
            var formattedResult = new FormattedResult();
            formattedResult.AppendTitle(new Title { Key = "Balance:SerialNumberTitle" });
            formattedResult.AppendParameter(new Parameter { Key = "Balance:BridgeSerialNumber", Value = MainSerialNumber });
            _recordService.StartRecord(GetType().FullName);
            _recordService.AppendPart(formattedResult);
            _recordService.FinishRecord(null);
        }
    }
}
