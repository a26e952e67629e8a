using System;
using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity
{
    /// <summary>
    /// The measurements of an eccentricity run: the first finished measurement (the centre) is the
    /// reference every later position is compared with. The run passes when every requested
    /// position is measured and none deviates from the reference by more than the tolerance.
    /// </summary>
    public abstract class EccentricityBaseResult<TMeasurement> : ObservableObject, IEccentricityBaseResult
        where TMeasurement : EccentricityBaseMeasurement
    {
        private readonly List<TMeasurement> _testMeasurements = new List<TMeasurement>();
        private Weight _tolerance;
        private int _numberOfTestsRequested;

        public IReadOnlyList<TMeasurement> TestMeasurements => _testMeasurements;

        IReadOnlyList<EccentricityBaseMeasurement> IEccentricityBaseResult.TestMeasurements => _testMeasurements;

        protected Weight Tolerance => _tolerance;

        /// <summary>
        /// The measurement waiting for its weighing; null when there is none.
        /// </summary>
        public TMeasurement PendingMeasurement => _testMeasurements.LastOrDefault(m => !m.IsFinished);

        public int NumberOfTestMeasurementsFinished => _testMeasurements.Count(m => m.IsFinished);

        /// <summary>
        /// The reading the positions are compared with: that of the first finished measurement.
        /// </summary>
        public Weight ReferenceWeight => _testMeasurements.FirstOrDefault(m => m.IsFinished)?.MeasurementWeight;

        public virtual Weight EccentricityDeviationAbs
        {
            get
            {
                var deviations = _testMeasurements.Where(m => m.Deviation != null).Select(m => m.Deviation).ToList();
                return deviations.Count == 0 ? null : deviations.Aggregate((a, b) => a >= b ? a : b);
            }
        }

        public virtual TestResult TestResult
        {
            get
            {
                if (NumberOfTestMeasurementsFinished < _numberOfTestsRequested)
                {
                    return TestResult.Undetermined;
                }

                return _testMeasurements.Any(m => m.StepState == EccentricityBaseMeasurement.EnumStepState.Failed)
                    ? TestResult.Failed
                    : TestResult.Passed;
            }
        }

        public void Reset(Weight tolerance, int numberOfTestsRequested)
        {
            _tolerance = tolerance;
            _numberOfTestsRequested = numberOfTestsRequested;
            _testMeasurements.Clear();
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Drops the last finished measurement together with the pending one.
        /// </summary>
        public void UndoAddWeightSample()
        {
            var pending = PendingMeasurement;
            if (pending != null)
            {
                _testMeasurements.Remove(pending);
            }

            var last = _testMeasurements.LastOrDefault(m => m.IsFinished);
            if (last != null)
            {
                _testMeasurements.Remove(last);
            }

            RaiseAllPropertiesChanged();
        }

        protected void AddMeasurement(TMeasurement measurement)
        {
            if (measurement == null)
            {
                throw new ArgumentNullException(nameof(measurement));
            }

            _testMeasurements.Add(measurement);
            RaisePropertyChanged(nameof(TestMeasurements));
            RaisePropertyChanged(nameof(PendingMeasurement));
        }

        /// <summary>
        /// Gives the pending measurement its weighing; the first one is taken without a reference.
        /// </summary>
        public void SetPendingMeasurement(IWeightSample weightSample)
        {
            var pending = PendingMeasurement;
            if (pending == null)
            {
                throw new InvalidOperationException("There is no measurement waiting for a weighing.");
            }

            pending.SetTestWeightWeighing(weightSample, ReferenceWeight, _tolerance);
            RaiseAllPropertiesChanged();
        }
    }
}
