using System.Linq;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal
{
    /// <summary>
    /// The weighings of the internal repeatability test: each weighing reads the pan without and
    /// then with the built-in weight; the pre-tests come first.
    /// </summary>
    public class InternalRepeatabilityBaseTestResult : RepeatabilityBaseTestResult
    {
        public Unit MeasurementUnit { get; protected set; }

        public int NumberOfPretestsRequested { get; protected set; }

        public void Reset(Weight tolerance, Unit measurementUnit, int numberOfPretestsRequested, int numberOfTestsRequested)
        {
            MeasurementUnit = measurementUnit;
            NumberOfPretestsRequested = numberOfPretestsRequested;
            Reset(tolerance, numberOfTestsRequested);
        }

        /// <summary>
        /// Adds the next weighing: a pre-test ("P1", "P2", ...) while pre-tests are missing,
        /// otherwise a test ("1", "2", ...).
        /// </summary>
        public void SetNextMeasurement()
        {
            int pretests = TestMeasurements.Count(m => m.Type == MeasurementType.Pretest);
            int tests = TestMeasurements.Count(m => m.Type == MeasurementType.Test);

            AddMeasurement(pretests < NumberOfPretestsRequested
                ? new RepeatabilityBaseMeasurement(MeasurementType.Pretest, "P" + (pretests + 1))
                : new RepeatabilityBaseMeasurement(MeasurementType.Test, (tests + 1).ToString()));
        }

        /// <summary>
        /// The reading of the unloaded pan; it starts the next weighing when the current one is
        /// complete.
        /// </summary>
        public void SetWithoutWeightSample(IWeightSample weightSample)
        {
            var current = TestMeasurements.LastOrDefault();
            if (current == null || current.IsFinished)
            {
                SetNextMeasurement();
                current = TestMeasurements.Last();
            }

            current.SetEmptyPanWeighing(weightSample);
        }

        /// <summary>
        /// The reading with the built-in weight on the pan, for the current weighing.
        /// </summary>
        public void SetTestWeightSample(IWeightSample weightSample)
        {
            var current = TestMeasurements.LastOrDefault();
            if (current == null)
            {
                SetNextMeasurement();
                current = TestMeasurements.Last();
            }

            current.SetTestWeightWeighing(weightSample);
        }

        /// <summary>
        /// True once all requested tests are weighed.
        /// </summary>
        public bool IsMeasurementFinished()
        {
            return NumberOfTestMeasurementsFinished >= NumberOfTestsRequested;
        }
    }
}
