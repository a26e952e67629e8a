namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno
{
    /// <summary>
    /// The counter kind of an XM0071 row (its field 1, sent as a number).
    /// </summary>
    public enum StatisticsName
    {
        TotalLoadWeighedSinceLastService = 1,
        UnitsUsed = 2,
        ConfigurationAndUsageOfInterfaces = 3,
        TotalNumberOfActiveUsers = 4
    }
}
