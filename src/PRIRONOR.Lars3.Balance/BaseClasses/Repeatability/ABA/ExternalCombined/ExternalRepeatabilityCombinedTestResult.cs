using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.ExternalCombined
{
    /// <summary>
    /// The readings of the combined test: the ABA result, and the absolute values of the official
    /// readings, whose standard deviation must not exceed the (absolute) tolerance.
    /// </summary>
    public class ExternalRepeatabilityCombinedTestResult : RepeatabilityAbaTestResult
    {
        private TestResult _testResultAbsolute;

        public Weight MeanDifferenceAbsolute { get; private set; }

        public Weight MinDifferenceAbsolute { get; private set; }

        public Weight MaxDifferenceAbsolute { get; private set; }

        public Weight StandardDeviationAbsolute { get; private set; }

        public TestResult TestResultAbsolute
        {
            get { return _testResultAbsolute; }
            private set
            {
                _testResultAbsolute = value;
                RaisePropertyChanged(nameof(TestResultAbsolute));
            }
        }

        public void Reset(Weight testWeight, Weight toleranceAba, Weight tolerance, Unit measurementUnit, int numberOfPretestsRequested, int numberOfTestsRequested)
        {
            Reset(testWeight, toleranceAba, measurementUnit, numberOfPretestsRequested, numberOfTestsRequested);
            Tolerance = tolerance;
            Evaluate();
        }

        /// <summary>
        /// The reading of the unloaded pan for the open row; it opens a row when the last one
        /// already holds its reading.
        /// </summary>
        public void SetMeasurementWithoutTestWeight(IWeightSample weightSample)
        {
            var last = AbaRows.LastOrDefault();
            if (last == null || last.IsFinished)
            {
                SetNextMeasurement();
                last = AbaRows.LastOrDefault();
                if (last == null || last.IsFinished)
                {
                    return;
                }
            }

            ((ExternalRepeatabilityCombinedTestMeasurement)last).WithoutWeight = weightSample;
            Evaluate();
        }

        public bool CanUndo()
        {
            return AbaRows.Any(r => !r.IsEmpty);
        }

        /// <summary>
        /// Takes back the last reading of the last row: the ABA reading first, then the reading
        /// without the test weight; a row left empty is dropped.
        /// </summary>
        public override void Undo()
        {
            var rows = AbaRows;
            var last = (ExternalRepeatabilityCombinedTestMeasurement)rows.LastOrDefault();
            if (last != null && last.IsEmpty)
            {
                RemoveMeasurement(last);
                rows.RemoveAt(rows.Count - 1);
                last = (ExternalRepeatabilityCombinedTestMeasurement)rows.LastOrDefault();
            }

            if (last == null)
            {
                return;
            }

            if (last.IsFinished)
            {
                last.Undo();
            }
            else
            {
                last.WithoutWeight = null;
            }

            if (last.IsEmpty)
            {
                RemoveMeasurement(last);
            }

            Evaluate();
        }

        protected override RepeatabilityAbaTestMeasurement CreateMeasurement(int number, MeasurementType type)
        {
            return new ExternalRepeatabilityCombinedTestMeasurement(number, type);
        }

        protected override void Evaluate()
        {
            base.Evaluate();

            var values = new List<Weight>();
            foreach (var row in AbaRows.Cast<ExternalRepeatabilityCombinedTestMeasurement>())
            {
                if (row.IsOfficialtest && row.DifferenceAbsolute != null)
                {
                    values.Add(row.DifferenceAbsolute);
                }
            }

            MeanDifferenceAbsolute = Mean(values);
            MinDifferenceAbsolute = values.Count == 0 ? null : values.OrderBy(w => w.Gram).First();
            MaxDifferenceAbsolute = values.Count == 0 ? null : values.OrderBy(w => w.Gram).Last();
            StandardDeviationAbsolute = StdDev(values);

            TestResultAbsolute = IsMeasurementFinished() && StandardDeviationAbsolute != null && Tolerance != null
                ? (StandardDeviationAbsolute <= Tolerance ? TestResult.Passed : TestResult.Failed)
                : TestResult.Undetermined;

            RaisePropertyChanged(nameof(MeanDifferenceAbsolute));
            RaisePropertyChanged(nameof(MinDifferenceAbsolute));
            RaisePropertyChanged(nameof(MaxDifferenceAbsolute));
            RaisePropertyChanged(nameof(StandardDeviationAbsolute));
        }
    }
}
