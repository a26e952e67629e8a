namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Whether an adjustment of the balance is active.
    /// </summary>
    public enum AdjustmentState
    {
        Unknown,
        Active,
        Calibrated,
        Disabled,
        Enabled,
        FactoryCalibrated,
        NotActivated,
        NotActive,
        NotAdjusted,
        NotAvailable,
        NotCalibrated
    }
}
