
/*
 * Carries one power supply test line: parameter, value and tolerance as display strings, plus a
 * past-failed flag.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity
{
    public struct PowerSupplyTestResult
    {
        public string ParameterDescription { get; set; }
        public string ValueString { get; set; }
        public string ToleranceCriterionString { get; set; }
        public bool PastFailedStatus { get; set; }
    }
}
