using PRIRONOR.Lars3.Balance.Calibration;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// A calibration as the tolerance profiles show it: with its type and whether it is linked
    /// with the tolerance profile being edited.
    /// </summary>
    public interface IExtendedCalibration : ICalibration
    {
        new ulong Id { get; set; }

        CalibrationType Type { get; set; }

        bool IsLinkedWithActualToleranceProfile { get; set; }
    }
}
