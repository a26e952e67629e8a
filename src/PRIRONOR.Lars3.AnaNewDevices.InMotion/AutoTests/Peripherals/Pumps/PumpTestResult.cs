/*
 * Holds one pump test result as display strings for the parameter, value and tolerance, plus a
 * status flag.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.Pumps
{
    public struct PumpTestResult
    {
        public string ParameterDescription { get; set; }
        public string ValueString { get; set; }
        public string ToleranceCriterionString { get; set; }
        public bool PastFailedStatus { get; set; }
    }
}
