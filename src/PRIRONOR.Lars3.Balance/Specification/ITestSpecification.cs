using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// The divisions and capacities of the balance a test is specified for, in its unit; the
    /// second range is null for a single-range balance.
    /// </summary>
    public interface ITestSpecification
    {
        Weight D1 { get; }

        Weight D2 { get; }

        Weight Capacity1 { get; }

        Weight Capacity2 { get; }

        Unit Unit { get; }
    }
}
