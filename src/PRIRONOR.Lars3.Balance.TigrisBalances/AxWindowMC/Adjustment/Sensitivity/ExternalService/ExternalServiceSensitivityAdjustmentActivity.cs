/*
 * Reuses the AxMxUmx external-service sensitivity adjustment activity for AxWindowMC balances and
 * changes only the settings object it works with. All constructor dependencies go to the base
 * unchanged.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Sensitivity.ExternalService
{
    public class ExternalServiceSensitivityAdjustmentActivity : 
        global::PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity
    {
        /// <summary>
        /// The settings are created on first read and stored in _settings, and each read while
        /// _settings is set returns that object. They are the AxWindowMC settings, which require
        /// weights between 30 % and 100 % of Capacity2.
        /// </summary>
        public override global::PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity.ExternalSensitivityAdjustmentSettings Settings =>
            _settings ?? (_settings = new ExternalSensitivityAdjustmentSettings());

        public ExternalServiceSensitivityAdjustmentActivity(
            IBalance balance, 
            ExternalServiceSensitivityAdjustment adjustment, 
            IBalanceModeManager balanceModeManager,
            ITestSpecificationProvider testSpecificationProvider, 
            IRecordService recordService, 
            ICore core) 
            : base(balance,
                adjustment, 
                balanceModeManager, 
                testSpecificationProvider, 
                recordService, 
                core)
        {
        }

    }
}
