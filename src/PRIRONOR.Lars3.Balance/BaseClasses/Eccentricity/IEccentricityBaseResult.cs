using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    /// <summary>
    /// The measurements of an eccentricity test and the verdict on them.
    /// </summary>
    public interface IEccentricityBaseResult : INotifyPropertyChanged
    {
        IReadOnlyList<EccentricityBaseMeasurement> TestMeasurements { get; }

        int NumberOfTestMeasurementsFinished { get; }

        TestResult TestResult { get; }

        /// <summary>
        /// The largest deviation of a position from the reference.
        /// </summary>
        Weight EccentricityDeviationAbs { get; }

        /// <summary>
        /// Drops all measurements and starts over with the given tolerance and count.
        /// </summary>
        void Reset(Weight tolerance, int numberOfTestsRequested);

        /// <summary>
        /// Drops the last finished measurement.
        /// </summary>
        void UndoAddWeightSample();
    }
}
