using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A total weighing range: decimal places, limits, division step and anchor point.
    /// </summary>
    public interface ITotalRangeDefinition
    {
        int Dp { get; }

        Weight LowerLimit { get; }

        Weight UpperLimit { get; }

        int Step { get; }

        int Anchor { get; }
    }
}
