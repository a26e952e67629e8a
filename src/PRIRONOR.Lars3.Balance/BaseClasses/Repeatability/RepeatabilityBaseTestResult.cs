using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability
{
    /// <summary>
    /// The weighings of a repeatability test and their statistics. Only the test weighings (not
    /// the pre-tests) count: mean, smallest and largest deviation and their standard deviation,
    /// which must not exceed the tolerance once all tests are weighed.
    /// </summary>
    public class RepeatabilityBaseTestResult : ObservableObject
    {
        private readonly ObservableCollection<RepeatabilityBaseMeasurement> _testMeasurements = new ObservableCollection<RepeatabilityBaseMeasurement>();
        private TestResult _testResult;

        public RepeatabilityBaseTestResult()
        {
            ReadOnlyTestMeasurements = new ReadOnlyObservableCollection<RepeatabilityBaseMeasurement>(_testMeasurements);
        }

        public ReadOnlyObservableCollection<RepeatabilityBaseMeasurement> ReadOnlyTestMeasurements { get; }

        protected IList<RepeatabilityBaseMeasurement> TestMeasurements => _testMeasurements;

        public Weight Tolerance { get; protected set; }

        public int NumberOfTestsRequested { get; protected set; }

        public Weight MeanDeviation { get; protected set; }

        public Weight MinDeviation { get; protected set; }

        public Weight MaxDeviation { get; protected set; }

        public Weight StandardDeviation { get; protected set; }

        /// <summary>
        /// Undetermined until all tests are weighed; a caller may also set it, e.g. to Timeout.
        /// </summary>
        public TestResult TestResult
        {
            get { return _testResult; }
            set
            {
                _testResult = value;
                RaisePropertyChanged(nameof(TestResult));
            }
        }

        /// <summary>
        /// The finished test weighings (pre-tests excluded).
        /// </summary>
        public int NumberOfTestMeasurementsFinished => _testMeasurements.Count(m => m.Type == MeasurementType.Test && m.IsFinished);

        /// <summary>
        /// The finished pre-test weighings.
        /// </summary>
        public int NumberOfPretestMeasurementsFinished => _testMeasurements.Count(m => m.Type == MeasurementType.Pretest && m.IsFinished);

        /// <summary>
        /// Clears the weighings and statistics for a new run with this tolerance and number of
        /// tests.
        /// </summary>
        public virtual void Reset(Weight tolerance, int numberOfTestsRequested)
        {
            Tolerance = tolerance;
            NumberOfTestsRequested = numberOfTestsRequested;
            ClearMeasurements();
            Evaluate();
        }

        /// <summary>
        /// Removes the last weighing taken: the reading with the test weight first, then the one of
        /// the empty pan; a weighing left without readings is dropped.
        /// </summary>
        public virtual void Undo()
        {
            var last = _testMeasurements.LastOrDefault();
            if (last == null)
            {
                return;
            }

            if (last.TestWeightWeighing != null)
            {
                last.SetTestWeightWeighing(null);
            }
            else if (last.EmptyPanWeighing != null)
            {
                last.SetEmptyPanWeighing(null);
            }

            if (last.TestWeightWeighing == null && last.EmptyPanWeighing == null)
            {
                RemoveMeasurement(last);
            }

            Evaluate();
        }

        protected void AddMeasurement(RepeatabilityBaseMeasurement measurement)
        {
            measurement.PropertyChanged += Measurement_PropertyChanged;
            _testMeasurements.Add(measurement);
            RaisePropertyChanged(nameof(ReadOnlyTestMeasurements));
        }

        protected void RemoveMeasurement(RepeatabilityBaseMeasurement measurement)
        {
            measurement.PropertyChanged -= Measurement_PropertyChanged;
            _testMeasurements.Remove(measurement);
            RaisePropertyChanged(nameof(ReadOnlyTestMeasurements));
        }

        protected void ClearMeasurements()
        {
            foreach (var measurement in _testMeasurements)
            {
                measurement.PropertyChanged -= Measurement_PropertyChanged;
            }
            _testMeasurements.Clear();
            RaisePropertyChanged(nameof(ReadOnlyTestMeasurements));
        }

        /// <summary>
        /// Recomputes the statistics of the finished test weighings and, once all tests are
        /// weighed, the verdict.
        /// </summary>
        protected virtual void Evaluate()
        {
            var deviations = _testMeasurements.Where(m => m.Type == MeasurementType.Test && m.Deviation != null).Select(m => m.Deviation).ToList();

            MeanDeviation = Mean(deviations);
            MinDeviation = deviations.Count == 0 ? null : deviations.OrderBy(w => w.Gram).First();
            MaxDeviation = deviations.Count == 0 ? null : deviations.OrderBy(w => w.Gram).Last();
            StandardDeviation = StdDev(deviations);

            TestResult = NumberOfTestsRequested > 0 && NumberOfTestMeasurementsFinished >= NumberOfTestsRequested && StandardDeviation != null && Tolerance != null
                ? (StandardDeviation <= Tolerance ? TestResult.Passed : TestResult.Failed)
                : TestResult.Undetermined;

            RaisePropertyChanged(nameof(MeanDeviation));
            RaisePropertyChanged(nameof(MinDeviation));
            RaisePropertyChanged(nameof(MaxDeviation));
            RaisePropertyChanged(nameof(StandardDeviation));
        }

        /// <summary>
        /// The mean, one decimal finer than the finest weight; null for no weights.
        /// </summary>
        protected static Weight Mean(IList<Weight> weights)
        {
            if (weights.Count == 0)
            {
                return null;
            }

            return new Weight(weights.Average(w => w.Gram), weights.Max(w => w.Decimals) + 1);
        }

        /// <summary>
        /// The sample standard deviation (n - 1), one decimal finer than the finest weight; null
        /// for fewer than two weights.
        /// </summary>
        protected static Weight StdDev(IList<Weight> weights)
        {
            if (weights.Count < 2)
            {
                return null;
            }

            decimal mean = weights.Average(w => w.Gram);
            double sum = weights.Sum(w => Math.Pow((double)(w.Gram - mean), 2));
            decimal stdDev = (decimal)Math.Sqrt(sum / (weights.Count - 1));
            int decimals = weights.Max(w => w.Decimals) + 1;

            return new Weight(Math.Round(stdDev, decimals), decimals);
        }

        private void Measurement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RepeatabilityBaseMeasurement.Deviation) || e.PropertyName == nameof(RepeatabilityBaseMeasurement.IsFinished))
            {
                Evaluate();
            }
        }
    }
}
