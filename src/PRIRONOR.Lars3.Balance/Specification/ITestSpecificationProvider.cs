using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// Gives the test specifications of the connected balance.
    /// </summary>
    public interface ITestSpecificationProvider
    {
        Task<ITestSpecification> GetSpecification(CancellationToken cancellationToken);

        Task<ITestSpecification> GetTestSpecification(CancellationToken cancellationToken, SpecificationTest specificationTest);

        Task<IRepeatabilitySpecification> GetRepeatabilitySpecification(CancellationToken cancellationToken);

        Task<IRepeatabilitySpecification> GetRepeatabilityLowLoadSpecification(CancellationToken cancellationToken);

        Task<IRepeatabilityAbaSpecification> GetRepeatabilityAbaSpecification(CancellationToken cancellationToken);

        Task<IEccentricitySpecification> GetEccentricitySpecification(CancellationToken cancellationToken);

        Task<IMcEccentricitySpecification> GetMcEccentricitySpecification(CancellationToken cancellationToken);

        Task<ISensitivitySpecification> GetSensitivitySpecification(CancellationToken cancellationToken);

        Task<IMcSensitivityTestSpecification> GetMcSensitivityTestSpecification(CancellationToken cancellationToken);

        Task<ILinearitySpecification> GetLinearitySpecification(CancellationToken cancellationToken);

        Task<IMcLinearityDifferentialSpecification> GetMcLinearityDifferentialSpecification(CancellationToken cancellationToken);
    }
}
