/*
 * Wraps a step-controlled external-service sensitivity adjustment in an activity. It loads the
 * sensitivity adjustment specification into lazily created settings and exposes the adjustment's
 * IsWaitingToContinue flag to the view model. When the view model proceeds during a paused device
 * step, the activity forwards Continue to the adjustment. After base initialization, Reset and
 * Repeat, it calls the adjustment's Initialize, so each new run starts from a fresh step-control
 * state.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService;
using PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustmentActivity : ExternalServiceSensitivityBaseAdjustmentActivity
    {
        // FIELDS
        private readonly IExternalServiceSensitivityAdjustmentWithStepControl _adjustment;

        // PROPERTIES
        public bool IsWaitingToContinue => _adjustment.IsWaitingToContinue;
        /// <summary>
        /// Created on first read and cached in _settings, so the specification assigned in
        /// OnInitializeSpecificationAsync and every later read share one instance; the view model
        /// casts this instance back to the external-service settings type.
        /// </summary>
        public override PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings Settings => _settings ?? (_settings = new PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalService.ExternalSensitivityAdjustmentSettings());

        // CONSTRUCTORS
        public ExternalServiceSensitivityAdjustmentActivity(
            IBalance balance, 
            IExternalServiceSensitivityAdjustmentWithStepControl adjustment, 
            IBalanceModeManager balanceModeManager, 
            ITestSpecificationProvider testSpecificationProvider, 
            IRecordService recordService,
            ICore core)
            :
            base(balance, adjustment, balanceModeManager, testSpecificationProvider, recordService, core)
        {
            // Kept under its step-control interface because Continue, Initialize and
            // IsWaitingToContinue are called on it here.
            _adjustment = adjustment;
        }

        // PROTECTED METHODS
        protected override async Task OnInitializeSpecificationAsync(CancellationToken cancellationToken)
        {
            // Fills the cached Settings object; reading Settings here creates it if it does not
            // yet exist.
            Settings.Specification = await _testSpecificationProvider.GetSensitivityAdjustmentSpecification(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            await base.OnInitializeAsync(cancellationToken);
            // Runs only after the base initialization has completed, so the adjustment's step
            // state is reset last.
            _adjustment.Initialize();
        }

        // PUBLIC METHODS
        public async void Continue()
        {
            // As an async void method, nothing can await this, so any exception from the
            // adjustment is caught and written to the trace instead of escaping to the caller's
            // synchronization context.
            try
            {
                await _adjustment.Continue();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        public override void Reset()
        {
            // Called after the base reset so a continue left pending by the previous run is not
            // carried into the next one.
            base.Reset();
            _adjustment.Initialize();
        }

        public override void Repeat()
        {
            base.Repeat();
            // Same ordering as Reset: the base repeat first, then the adjustment's step state.
            _adjustment.Initialize();
        }
    }
}
