/*
 * Runs the service-mode variant of the external-weight sensitivity adjustment. RunAsync moves the
 * adjustment into its required mode before handing control to the shared base run. Any failure of
 * that mode switch returns the activity to Activated and sets InstrumentBusy, unless the failure
 * was a cancellation, and is then rethrown. Initialization reads the balance's definition unit
 * into Settings after base initialization, and UsingConventional is always true.
 */
using System;
using System.Threading;
using PRIRONOR.Lars3.Balance.Record;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity
{
    public class ExternalServiceSensitivityAdjustmentActivity : ExternalSensitivityAdjustmentActivityBase
    {
        public override string Name { get { return Properties.Text.ExternalServiceSensitivityAdjustment; } }

        public ExternalServiceSensitivityAdjustmentActivity(
            IBalance balance, 
            IExtServiceSensitivityAdjustment adjustment, 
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
            catch (Exception ex)
            {
                // Going back to Activated means the base run never starts after a failed switch.
                State = SensitivityAdjustmentState.Activated;
                if (!(ex is OperationCanceledException))
                    ErrorState = ErrorState.InstrumentBusy;
                throw;
            }
            
            // Reached only when EnsureModeAsync completed without throwing.
            await base.RunAsync(cancellationToken);
        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Base initialization runs first, so Settings already exists when the unit is written
            // into it.
            await base.OnInitializeAsync(cancellationToken);
            try
            {
                Settings.SetDefinitionUnit(await Balance.GetDefinitionUnitAsync(cancellationToken));
            }
            catch
            {
                // The catch has no filter, so any failure here falls back to grams instead of
                // failing initialization, including a cancellation.
                Settings.SetDefinitionUnit(Weighing.Unit.Gram);
            }
        }


        public override bool UsingConventional
        {
            get { return true; }
        }
    }
}
