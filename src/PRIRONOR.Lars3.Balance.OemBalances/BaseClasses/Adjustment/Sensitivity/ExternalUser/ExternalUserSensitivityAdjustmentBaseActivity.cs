/*
 * Drives the external user sensitivity adjustment activity on top of the shared external activity
 * base. Initialization runs the base setup, then an optional specification hook, then resets the
 * settings to their defaults. Running first switches the instrument into the adjustment mode and,
 * on failure, records the cancelled state before rethrowing. Activation checks whether the
 * connected balance is an approved model and converts connection and other errors into exceptions
 * the user can act on, then calls an extra hook.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    public abstract class ExternalUserSensitivityAdjustmentBaseActivity : ExternalSensitivityAdjustmentActivityBase
    {
        /// <summary>
        /// Title shown for this activity.
        /// </summary>
        public override string Name => Text.ExternalUserSensitivityAdjustmentTitle;

        public ExternalUserSensitivityAdjustmentBaseActivity(IBalance balance,
            IOemExtUserSensitivityBaseAdjustment adjustment, IBalanceModeManager balanceModeManager,
            ITestSpecificationProvider testSpecificationProvider, IRecordService recordService,
            ICore core)
            : base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService,
                core)
        {
            // Null when the injected provider does not implement the OEM interface.
            _testSpecificationProvider = testSpecificationProvider as SELDEVEX.Specification.ITestSpecificationProvider;
        }

        /// <summary>The OEM specification provider (null for a provider of another kind).</summary>
        protected readonly SELDEVEX.Specification.ITestSpecificationProvider _testSpecificationProvider;

        /// <summary>The settings the derived activity creates in its Settings.</summary>
        protected PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings _settings;

        /// <summary>
        /// After the base initialization a derived activity may put its own specification into the
        /// settings; they are then reset to its defaults.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            await OnInitializeSpecificationAsync(cancellationToken);
            Settings.ResetToDefaults();
        }

        /// <summary>
        /// No-op by default; the derived activity overrides it to load its specification before the
        /// reset.
        /// </summary>
        protected virtual Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected override async Task RunAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The mode switch must succeed before the base run starts.
                await Adjustment.EnsureModeAsync(cancellationToken);
            }
            catch (Exception e)
            {
                // Any failure, cancellation included, moves the activity to the cancelled state.
                State = SensitivityAdjustmentState.ExternalSensitivityScriptCancelled;

                // Only a failure that is not a cancellation is also recorded as a mode-switching
                // error.
                if (!(e is OperationCanceledException))
                {
                    ErrorState = ErrorState.InstrumentModeSwitchingError;
                }

                // Rethrown so the caller still sees the original exception.
                throw;
            }

            await base.RunAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);

            try
            {
                // Only an approved model moves the state to ready; otherwise the state is
                // unchanged.
                if (await Balance.IsApprovedModel(cancellationToken))
                {
                    State = SensitivityAdjustmentState.ExternalSensitivityScriptReady;
                }
            }
            catch (ConnectorException)
            {
                // A connector failure becomes ConnectionRequiredException. Because it is thrown
                // from a catch clause, the general catch below does not wrap it again.
                throw new ConnectionRequiredException();
            }
            catch (Exception ex)
            {
                // Every other failure, cancellation included, is wrapped with the instrument-busy
                // instruction text as its message.
                throw new Exception(Text.InstrumentBusyInstruction, ex);
            }

            // Runs only when the approval check did not throw.
            await PerformAdditionalOnActivateTasksAsync(cancellationToken);
        }

        /// <summary>
        /// No-op extension point for derived activities.
        /// </summary>
        protected virtual Task PerformAdditionalOnActivateTasksAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
