/*
 * Extends the shared internal user sensitivity adjustment activity in the same way as the service
 * variant. Activation first records in IsApproved whether the balance is an approved model, then
 * runs the base activation. The constructor forwards its dependencies, including a test
 * specification provider, unchanged to the base class.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Style.Controls;
using System;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity;


namespace PRIRONOR.Lars3.Balance.DaVinci.Adjustment.Sensitivity.InternalUserSensitivity
{
    public class InternalUserSensitivityAdjustmentActivity : Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity
    {
        /// <summary>
        /// Stays false until OnActivatedAsync has awaited the balance query; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsApproved = false;
        public InternalUserSensitivityAdjustmentActivity(   IBalance balance,
                                                            IBalanceModeManager balanceModeManager, 
                                                            IIntUserSensitivityAdjustment userSensitivityAdjustment,
                                                            ITestSpecificationProvider testSpecificationProvider,
                                                            IRecordService recordService,
                                                            ICore core)
                                                            : base(balance, balanceModeManager, userSensitivityAdjustment, testSpecificationProvider, recordService, core)
        {
        }
        protected override async Task OnActivatedAsync(CancellationToken cancellationToken)
        {
            // Awaited ahead of the base call, so an exception or cancellation here stops the base
            // activation from running.
            IsApproved = await _balance.IsApprovedModel(cancellationToken);

            await base.OnActivatedAsync(cancellationToken);
        }

    }
}
