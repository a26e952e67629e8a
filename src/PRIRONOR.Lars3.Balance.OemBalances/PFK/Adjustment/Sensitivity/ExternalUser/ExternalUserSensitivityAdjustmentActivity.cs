/*
 * Wraps a step-controlled external-user sensitivity adjustment in an activity. It loads the
 * sensitivity adjustment specification into lazily created settings, requires a weight provider,
 * and exposes the adjustment's IsWaitingToContinue flag. The view model calls Continue to resume a
 * paused device step. After base initialization, Reset and Repeat, the activity calls the
 * adjustment's Initialize, which clears the waiting flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustmentActivity : ExternalUserSensitivityAdjustmentBaseActivity
    {
        // FIELDS
        private readonly IExternalUserSensitivityAdjustmentWithStepControl _adjustment;
        /// <summary>
        /// Available to derived classes; the constructor guarantees it is never null.
        /// </summary>
        protected readonly IWeightProvider WeightProvider;

        // PROPERTIES
        public override PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings Settings => _settings ?? (_settings = new PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser.ExternalSensitivityAdjustmentSettings());
        public bool IsWaitingToContinue => _adjustment.IsWaitingToContinue;

        // CONSTRUCTORS
        public ExternalUserSensitivityAdjustmentActivity(
            IBalance balance, 
            IExternalUserSensitivityAdjustmentWithStepControl adjustment, 
            IBalanceModeManager balanceModeManager, 
            ITestSpecificationProvider testSpecificationProvider, 
            IRecordService recordService,
            ICore core,
            IWeightProvider weightProvider)
            :
            base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
        {
            // Checked only after the base constructor has already run with the other arguments.
            if (weightProvider == null)
            {
                throw new ArgumentNullException(nameof(weightProvider));
            }
            WeightProvider = weightProvider;

            // Kept under its step-control interface for Continue, Initialize and
            // IsWaitingToContinue.
            _adjustment = adjustment;
        }

        // PROTECTED METHODS
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Runs after base initialization completes, so any waiting flag left from an earlier
            // run is cleared last.
            _adjustment.Initialize();
        }

        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            // Assigns the loaded specification to the cached Settings instance, creating it first
            // if needed.
            Settings.Specification = await _testSpecificationProvider.GetSensitivityAdjustmentSpecification(cancellationToken);
        }

        // PUBLIC METHODS
        public async void Continue()
        {
            try
            {
                // The adjustment turns an "I" failure into a failed result itself; any other
                // failure surfaces here.
                await _adjustment.Continue();
            }
            catch (Exception ex)
            {
                // Since async void cannot be awaited, exceptions are logged to the trace instead
                // of escaping to the caller's synchronization context.
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        public override void Reset()
        {
            base.Reset();
            // Follows the base reset so the next run does not start with a stale pending continue.
            _adjustment.Initialize();
        }

        public override void Repeat()
        {
            base.Repeat();
            // Same order as Reset: the base repeat first, then the adjustment's waiting flag.
            _adjustment.Initialize();
        }
    }
}
