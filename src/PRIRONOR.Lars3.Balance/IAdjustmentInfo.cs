namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// Which of the balance's adjustments are active.
    /// </summary>
    public interface IAdjustmentInfo
    {
        AdjustmentState ProductionCalibration { get; }

        AdjustmentState ProductionLinearization { get; }

        AdjustmentState StandardCalibration { get; }

        AdjustmentState UserCalibration { get; }
        AdjustmentState UserLinearization { get; }
    }
}
