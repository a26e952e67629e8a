/*
 * Runs the user-mode variant of the external-weight sensitivity adjustment and adds handling for
 * balances where IsApprovedModel returns true. Activation first runs the base activation, then
 * puts such balances into the LftDevice state. In every case it then loads the adjustment weight
 * into Settings as the new reference weight. Connector failures during activation become
 * ConnectionRequiredException, and other failures become an exception carrying the instrument-busy
 * text with the original as inner exception. RunAsync switches the adjustment's mode before the
 * base run and recovers differently from connector failures and from other failures. An activity
 * in LftDevice reports no unsaved data, and Finish completes it with a Canceled result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity
{
    public class ExternalUserSensitivityAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
    {
        private static readonly ILogger Logger = new Logger(); 

        public override string Name { get { return Properties.Text.ExternalUserSensitivityAdjustmentTitle; } }

        public override bool HasUnsavedData
        {
            // In LftDevice this is false whatever the base reports.
            get { return base.HasUnsavedData && (State != SensitivityAdjustmentState.LftDevice); }
        }

        public ExternalUserSensitivityAdjustmentActivity(
            IBalance balance, 
            IExtUserSensitivityAdjustment adjustment, 
            IBalanceModeManager balanceModeManager, 
            ITestSpecificationProvider testSpecificationProvider, 
            IRecordService recordService, 
            ICore core)
            : base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
        {
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            State = SensitivityAdjustmentState.SettingsConfirmed;

            try
            {
                await Adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (Connector.ConnectorException ex)
            {
                // Connector failures are logged. State is rolled back to
                // AwaitingSettingsConfirmation with InstrumentBusy only if the failure happened
                // while State was SwitchingMode; in any other state State is left unchanged. The
                // exception is rethrown in both cases.
                Logger.Debug(ex);
                if (State == SensitivityAdjustmentState.SwitchingMode)
                {
                    State = SensitivityAdjustmentState.AwaitingSettingsConfirmation;
                    ErrorState = ErrorState.InstrumentBusy;
                }
                throw;
            }
            catch (Exception ex)
            {
                // ConnectorException is handled above, so this handler sees every other failure,
                // cancellation included. A cancellation returns to Activated without setting an
                // error state.
                Logger.Debug(ex);
                State = SensitivityAdjustmentState.Activated;
                if (!(ex is OperationCanceledException))
                    ErrorState = ErrorState.InstrumentBusy;
                throw;
            }

            await base.RunAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            try
            {
                // Setting LftDevice here does not stop activation; the reference weight below is
                // still loaded.
                if (await Balance.IsApprovedModel(cancellationToken))
                    State = SensitivityAdjustmentState.LftDevice;
            }
            catch (ConnectorException)
            {
                // Connection loss is reported as ConnectionRequiredException rather than as the
                // raw connector error.
                throw new ConnectionRequiredException();
            }
            catch (Exception exception)
            {
                throw new Exception(Properties.Text.InstrumentBusyInstruction, exception);
            }

            try
            {
                // The weight comes from the adjustment itself and replaces the reference weight in
                // Settings.
                Settings.SetNewReferenceWeight(await ((IExtUserSensitivityAdjustment)Adjustment).GetAdjustmentWeightAsync(cancellationToken));
            }
            catch (ConnectorException)
            {
                throw new ConnectionRequiredException();
            }
            catch (Exception exception)
            {
                throw new Exception(Properties.Text.InstrumentBusyInstruction, exception);
            }
        }

        public override void Finish()
        {
            // An LftDevice activity is closed here without an adjustment. RaiseCompleted fires,
            // then State becomes ReadyToFinish and Result becomes Canceled, and only after that
            // does base.Finish run.
            if (State == SensitivityAdjustmentState.LftDevice)
            {
                RaiseCompleted();
                State = SensitivityAdjustmentState.ReadyToFinish;
                Result = ExecutorResult.Canceled;
            }
            base.Finish();
        }
    }
}
