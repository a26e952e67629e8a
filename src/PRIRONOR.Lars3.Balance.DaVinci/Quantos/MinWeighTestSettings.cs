namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Whether the minimum weigh test waits the stabilization time before each reading (Active)
    /// or takes a stable weight at once (Inactive).
    /// </summary>
    public enum TypeOfAutoStart
    {
        Inactive,
        Active
    }

    /// <summary>
    /// The test weight of the minimum weigh head, in milligram (there is only one).
    /// </summary>
    public enum TypeOfMwWeight
    {
        ThousandMg = 1000
    }

    /// <summary>
    /// The number of measurements of the minimum weigh test; the value is the count.
    /// </summary>
    public enum Numbers
    {
        Ten = 10
    }

    /// <summary>
    /// The number of 10 g tare weights on the tare holder (12.5 g); the value is the count.
    /// </summary>
    public enum NumberOfTareWeights
    {
        Zero = 0,
        One = 1,
        Two = 2
    }

    /// <summary>
    /// The coverage factor k of the minimum weight (k times the standard deviation); the value is k.
    /// </summary>
    public enum KFactor
    {
        Two = 2
    }
}
