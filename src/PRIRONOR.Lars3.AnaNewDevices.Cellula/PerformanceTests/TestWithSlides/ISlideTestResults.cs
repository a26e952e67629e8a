/*
 * Declares a read-write contract for one slide test's results: measured figures, a pass/fail
 * outcome, and the app and device details recorded with them, nearly all held as strings.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    public interface ISlideTestResults
    {
        string Repetition { get; set; }
        string Total { get; set; }
        string DifferenceConcentration { get; set; }
        string Tolereance { get; set; }

        /// <summary>
        /// The outcome is held twice, as text and as a flag, and nothing here keeps the two in
        /// step.
        /// </summary>
        string OverallStateString { get; set; }
        bool OverallState { get; set; }

        string TimeStamp { get; set; }
        string AppAlgoVersion { get; set; }
        string AppVersion { get; set; }
        string DeviceHardwareVersion { get; set; }
        string DeviceSerialnumber { get; set; }
        string DevicePlatformVersion { get; set; }
    }
}
