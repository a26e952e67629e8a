using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser
{
    /// <summary>
    /// The sensitivity adjustment of an OEM balance in user mode with an external weight; the
    /// balance tells the weight it asks for.
    /// </summary>
    public interface IOemExtUserSensitivityBaseAdjustment : ISensitivityAdjustmentBase
    {
        /// <summary>The adjustment weight the balance asks for, or null when it cannot be read.</summary>
        Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken);
    }
}
