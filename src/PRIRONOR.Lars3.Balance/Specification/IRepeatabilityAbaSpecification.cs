using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// An ABA repeatability test: its own tolerance and the stabilization time per weighing.
    /// </summary>
    public interface IRepeatabilityAbaSpecification : IRepeatabilitySpecification
    {
        Weight ToleranceWeightAba { get; }

        /// <summary>
        /// In seconds.
        /// </summary>
        int StabilizationTime { get; }
    }
}
