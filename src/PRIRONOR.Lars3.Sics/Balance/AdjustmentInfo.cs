using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Which adjustments of a balance are active. A state the balance could not report stays
    /// NotAvailable.
    /// </summary>
    public class AdjustmentInfo : IAdjustmentInfo
    {
        public AdjustmentState Prescaler { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState ProductionLinearization { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState StandardCalibration { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState ProductionCalibration { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState UserLinearization { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState UserCalibration { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState LoadDriftCompensation { get; set; } = AdjustmentState.NotAvailable;

        public AdjustmentState PowerUpDriftCompensation { get; set; } = AdjustmentState.NotAvailable;
    }
}
