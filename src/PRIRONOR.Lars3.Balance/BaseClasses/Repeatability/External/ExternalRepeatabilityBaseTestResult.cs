using System.Linq;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External
{
    /// <summary>
    /// The weighings of the external repeatability test. The activity adds each weighing before
    /// it is weighed, so the last one is the pending weighing.
    /// </summary>
    public class ExternalRepeatabilityBaseTestResult : RepeatabilityBaseTestResult
    {
        public void AddTestMeasurement(ExternalRepeatabilityBaseTestMeasurement measurement)
        {
            AddMeasurement(measurement);
        }

        /// <summary>
        /// Takes back the last reading and returns the weighing it belonged to, which is pending
        /// again. A pending weighing without readings is dropped first, so the reading taken back
        /// is the one of the weighing before.
        /// </summary>
        public ExternalRepeatabilityBaseTestMeasurement UndoAddWeightSample()
        {
            var last = TestMeasurements.LastOrDefault();
            if (last == null)
            {
                return null;
            }

            if (last.TestWeightWeighing == null && last.EmptyPanWeighing == null && TestMeasurements.Count > 1)
            {
                RemoveMeasurement(last);
                last = TestMeasurements.Last();
            }

            if (last.TestWeightWeighing != null)
            {
                last.SetTestWeightWeighing(null);
            }
            else if (last.EmptyPanWeighing != null)
            {
                last.SetEmptyPanWeighing(null);
            }

            Evaluate();
            return (ExternalRepeatabilityBaseTestMeasurement)last;
        }
    }
}
