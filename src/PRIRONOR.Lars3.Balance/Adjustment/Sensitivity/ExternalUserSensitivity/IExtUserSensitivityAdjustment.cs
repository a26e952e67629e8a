using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity
{
    /// <summary>
    /// The sensitivity adjustment with an external weight in user mode.
    /// </summary>
    public interface IExtUserSensitivityAdjustment : ISensitivityAdjustmentBase
    {
        /// <summary>
        /// The adjustment weight the balance is set to.
        /// </summary>
        Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken);
    }
}
