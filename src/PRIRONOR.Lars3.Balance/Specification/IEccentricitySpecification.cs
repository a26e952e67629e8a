using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// An eccentricity test: the points to measure, the reference weight and the tolerance.
    /// </summary>
    public interface IEccentricitySpecification : ITestSpecification
    {
        int Points { get; }

        Weight ReferenceWeight { get; }

        Weight ToleranceWeight { get; }
    }
}
