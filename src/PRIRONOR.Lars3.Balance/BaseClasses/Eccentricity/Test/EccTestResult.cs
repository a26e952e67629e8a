namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test
{
    /// <summary>
    /// How an eccentricity test ended apart from its measurements.
    /// </summary>
    public enum EccTestResult
    {
        None,
        ZeroFailed,
        Error
    }
}
