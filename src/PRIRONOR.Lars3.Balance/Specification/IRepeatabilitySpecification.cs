using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A repeatability test: number of weighings, reference weight and tolerance, and the
    /// fine-range values where the model has them.
    /// </summary>
    public interface IRepeatabilitySpecification : ITestSpecification
    {
        int Points { get; }

        Weight ReferenceWeight { get; }

        Weight ToleranceWeight { get; }

        decimal? RepRefWtValueFineRange { get; }

        decimal? RepTolWtValuePlusFineRange { get; }
    }
}
