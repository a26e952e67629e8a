namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A differential linearity test of a mass comparator, which waits a stabilization time per
    /// weighing.
    /// </summary>
    public interface IMcLinearityDifferentialSpecification : ILinearitySpecification
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        int StabilizationTime { get; }
    }
}
