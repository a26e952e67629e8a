using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A sensitivity test: reference and conventional weight, tolerance and the weight class as
    /// configured.
    /// </summary>
    public interface ISensitivitySpecification : ITestSpecification
    {
        Weight ReferenceWeight { get; }

        Weight Tolerance { get; }

        Weight ConventionalWeight { get; }

        string WeightClassString { get; }
    }
}
