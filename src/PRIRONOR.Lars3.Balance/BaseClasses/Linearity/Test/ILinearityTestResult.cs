using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The steps of a linearity test and their outcome, as the activity and view read them.
    /// </summary>
    public interface ILinearityTestResult : INotifyPropertyChanged
    {
        ReadOnlyObservableCollection<LinearityBaseTestMeasurement> TestMeasurements { get; }

        LinearityBaseTestMeasurement CurrentMeasurement { get; }

        /// <summary>
        /// The load the reading of the current step should be near.
        /// </summary>
        Weight WeightRange { get; set; }

        Unit DisplayUnit { get; set; }

        Weight MeanOfDifference { get; }

        /// <summary>
        /// The largest deviation of the steps.
        /// </summary>
        Weight LinearityDeviation { get; }

        Weight LinearityTolerance { get; }

        TestResult TestResult { get; }

        bool HasUnsavedMeasurements { get; }

        void SetDeviationDecimal(Weight d1, Weight d2);
    }
}
