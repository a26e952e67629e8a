namespace PRIRONOR.Lars3.Balance.MinWeigh
{
    /// <summary>
    /// How a net weight compares with the minimum weight of the min-weigh settings.
    /// </summary>
    public enum MinWeighStatus
    {
        NotAvailable,
        AboveMinWeigh,
        BelowMinWeigh
    }
}
