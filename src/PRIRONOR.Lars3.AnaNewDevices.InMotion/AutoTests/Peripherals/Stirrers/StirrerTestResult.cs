/*
 * Holds one stirrer test result as display strings for parameter, value and tolerance, plus a
 * PastFailedStatus flag.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Stirrers
{
    public struct StirrerTestResult
    {
        public string ParameterDescription { get; set; }
        public string ValueString { get; set; }
        public string ToleranceCriterionString { get; set; }
        public bool PastFailedStatus { get; set; }
    }
}
