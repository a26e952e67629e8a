using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Repeatability.External
{
    /// <summary>
    /// The external repeatability test of the test chapters, as the base class runs it; balance
    /// families derive from it where they read weights their own way.
    /// </summary>
    public class ExternalRepeatabilityTestActivity : ExternalRepeatabilityBaseTestActivity
    {
        public ExternalRepeatabilityTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider, ICore core)
            : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider, core)
        {
        }
    }
}
