namespace PRIRONOR.Lars3.Balance.BaseClasses
{
    /// <summary>
    /// The verdict of a balance test, or of one of its values against its tolerance.
    /// </summary>
    public enum TestResult
    {
        Undetermined,
        Passed,
        Failed,
        Timeout,
        Cancelled,
        InTolerance,
        OutOfTolerance
    }
}
