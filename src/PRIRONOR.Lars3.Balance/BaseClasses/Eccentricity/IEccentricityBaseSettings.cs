using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    /// <summary>
    /// The settings of an eccentricity test or adjustment.
    /// </summary>
    public interface IEccentricityBaseSettings : INotifyPropertyChanged
    {
        Weight TestWeight { get; set; }

        Weight Tolerance { get; set; }

        int NumberOfTestsRequested { get; }

        /// <summary>
        /// The share of the test weight a reading may differ from the reference and still count as
        /// the test weight on the pan.
        /// </summary>
        decimal TargetWeightTolerance { get; }

        Unit MeasurementUnit { get; }

        bool HasModifications { get; }

        void ResetToDefaults();

        void SetMeasurementUnit(Unit unit);
    }
}
