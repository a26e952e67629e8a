using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The settings of a linearity test as the activity and view read them.
    /// </summary>
    public interface ILinearityTestSettings : INotifyPropertyChanged
    {
        ILinearitySpecification Specification { get; }

        Weight TestWeight { get; set; }

        Weight MaxCapacity { get; set; }

        Weight Tolerance { get; set; }

        bool Absolute { get; set; }

        Unit MeasurementUnit { get; set; }

        string Remarks { get; set; }

        decimal TestWeightD { get; }

        bool HasModifications { get; }

        void ResetToDefaults();
    }
}
