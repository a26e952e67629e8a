namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    /// <summary>
    /// Results computed from the data provided by the measurement
    /// <remarks>Used for CSV data logging</remarks>
    /// </summary>
    internal class SlideTestResults : ISlideTestResults
    {
        public string TimeStamp { get; set; }
        public string OverallStateString { get; set; }
        public bool OverallState { get; set; }
        public string AppAlgoVersion { get; set; }
        public string AppVersion { get; set; }
        public string DeviceHardwareVersion { get; set; }
        public string DeviceSerialnumber { get; set; }
        public string DevicePlatformVersion { get; set; }
        public string Repetition { get; set; } = "";
        public string Total { get; set; } = "";
        public string DifferenceConcentration { get; set; } = "";
        public string Tolereance { get; set; } = "";
    }
}
