namespace PRIRONOR.Lars3.Balance.Specification
{
    /// <summary>
    /// An eccentricity test of a mass comparator, which waits a stabilization time per weighing.
    /// </summary>
    public interface IMcEccentricitySpecification : IEccentricitySpecification
    {
        /// <summary>
        /// In seconds.
        /// </summary>
        int StabilizationTime { get; }
    }
}
