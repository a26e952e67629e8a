/*
 * HE absolute linearity test activity with no behaviour of its own. Its constructor passes all six
 * services to the shared absolute linearity base.
 */
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Weighing;
namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Linearity.Absolute
{
    public class LinearityAbsoluteTestActivity : LinearityAbsoluteBaseTestActivity
    {
        public LinearityAbsoluteTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider) 
        : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {

        }
    }
}
