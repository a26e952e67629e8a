namespace PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External
{
    /// <summary>
    /// One weighing of the external repeatability test, with the operator's test weight.
    /// </summary>
    public class ExternalRepeatabilityBaseTestMeasurement : RepeatabilityBaseMeasurement
    {
        public ExternalRepeatabilityBaseTestMeasurement(MeasurementType type, string sampleId)
            : base(type, sampleId)
        {
        }
    }
}
