using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Specification;

namespace PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Specification
{
    /// <summary>
    /// The test specifications of the OEM balances: those of every balance, and per test and
    /// adjustment one that falls back to the weights the balance itself reports when the device
    /// management service has none.
    /// </summary>
    public interface ITestSpecificationProvider : global::PRIRONOR.Lars3.Balance.Specification.ITestSpecificationProvider
    {
        Task<IRepeatabilitySpecification> GetRepeatabilityTestSpecification(CancellationToken cancellationToken);

        Task<IEccentricitySpecification> GetEccentricityTestSpecification(CancellationToken cancellationToken);

        Task<ISensitivitySpecification> GetSensitivityAdjustmentSpecification(CancellationToken cancellationToken);

        Task<ISensitivitySpecification> GetSensitivityTestSpecification(CancellationToken cancellationToken);

        Task<ILinearitySpecification> GetLinearityTestSpecification(CancellationToken cancellationToken);

        Task<ILinearitySpecification> GetLinearityAdjustmentSpecification(CancellationToken cancellationToken);
    }
}
