using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC
{
    /// <summary>
    /// The outcome of a mass comparator sensitivity test, with the second empty reading.
    /// </summary>
    public class McSensitivityTestResult : SensitivityTestBaseResult
    {
        public Weight WithoutTestWeightWeighing => (TestWeightMeasurement as McSensitivityTestMeasurement)?.WithoutTestWeightWeighing?.Reading;

        protected override SensitivityTestBaseMeasurement CreateMeasurement(Weight referenceWeight, int decimals)
        {
            return new McSensitivityTestMeasurement(referenceWeight, decimals);
        }
    }
}
