namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// A sensitivity test of a mass comparator, which waits a stabilization time per weighing.
    /// </summary>
    public interface IMcSensitivityTestSpecification : ISensitivitySpecification
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        int StabilizationTime { get; }
    }
}
