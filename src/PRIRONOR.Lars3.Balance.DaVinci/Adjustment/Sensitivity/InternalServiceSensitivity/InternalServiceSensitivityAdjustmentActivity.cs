/*
 * Extends the shared internal service sensitivity adjustment activity with an approved-model flag.
 * On activation it asks the balance whether it is an approved model and stores the answer in
 * IsApproved. Only then does it hand control to the base activation. The constructor just forwards
 * its dependencies to the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalServiceSensitivity
{
    public class InternalServiceSensitivityAdjustmentActivity : Balance.Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity
    {
        /// <summary>
        /// Public field that stays false until activation has finished the model query.
        /// </summary>
        public bool IsApproved = false;
        public InternalServiceSensitivityAdjustmentActivity(IBalance balance,
                                                            IBalanceModeManager balanceModeManager,
                                                            IIntServiceSensitivityAdjustment serviceSensitivityAdjustment,
                                                            IRecordService recordService,
															IBuiltInWeights builtInWeights,
                                                            ICore core)
                                                            : base(balance, balanceModeManager, serviceSensitivityAdjustment, recordService, builtInWeights, core)
        {
        }

        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Set before base activation, so the flag already holds the answer when the base logic
            // runs; if the query throws or is cancelled, base activation is skipped.
            IsApproved = await _balance.IsApprovedModel(cancellationToken);

            await base.OnActivatedAsync(cancellationToken);
        }
   }
}
