using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.Test.Linearity.Differential.McCertificate
{
    /// <summary>
    /// The differential linearity test of the mass comparator certificate, as the base class runs it.
    /// </summary>
    public class McCertificateLinearityDifferentialTestActivity : LinearityDifferentialBaseTestActivity
    {
        public McCertificateLinearityDifferentialTestActivity(IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager,
            ICore core, IWeightProvider weightProvider, ITestSpecificationProvider testSpecificationProvider)
            : base(recordService, balance, balanceModeManager, core, weightProvider, testSpecificationProvider)
        {
        }
    }
}
