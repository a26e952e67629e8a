/*
 * Specializes the Tigris eccentricity adjustment for AxWindowMC balances. It passes every
 * dependency unchanged to the base activity. It then swaps in the AxWindowMC settings object,
 * whose setters cap the test weight and the tolerance at the specification's Capacity2.
 */
using PRIRONOR.Lars3.Balance.Adjustment.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC.Adjustment.Eccentricity
{
    public class EccentricityAdjustmentActivity : 
        global::PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity.EccentricityAdjustmentActivity
    {
        public EccentricityAdjustmentActivity(
            IRecordService recordService, 
            IBalance balance, 
            IBalanceModeManager balanceModeManager, 
            IWeightProvider weightProvider,
            ITestSpecificationProvider testSpecificationProvider,
            ICore core,
            IEventNotifier eventNotifier) 
            : base(
                recordService, 
                balance, 
                balanceModeManager, 
                weightProvider, 
                testSpecificationProvider, 
                core,
                eventNotifier)
        {
            // This runs after the base constructor, so it replaces any value the base constructor
            // put in _settings. From here on, TestWeight and Tolerance are validated by
            // EccentricityAdjustmentSettings.
            _settings = new EccentricityAdjustmentSettings();
        }
    }
}
