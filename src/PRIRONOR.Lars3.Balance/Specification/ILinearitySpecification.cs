using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A linearity test: reference weight, tolerance, the highest load and whether it is an
    /// absolute (rather than differential) test.
    /// </summary>
    public interface ILinearitySpecification : ITestSpecification
    {
        Weight ReferenceWeight { get; }

        Weight Tolerance { get; }

        Weight MaxCapacity { get; }

        bool Absolute { get; }
    }
}
