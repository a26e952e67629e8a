namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    /// <summary>
    /// Data extracted from the slides used for the tests
    /// <remarks>Used for CSV data logging</remarks>
    /// </summary>
    internal class SlideTestData : ISlideTestData
    {
        public string Id { get; set; } = "";
        public string SerialNumber { get; set; } = "";
        public string LotNumber { get; set; } = "";
        public string ExpiryDate { get; set; }
        public string NominalReferenceConcentration { get; set; } = "";
        public string ReferenceConcentration { get; set; } = "";
        public string RfidTolerance { get; set; } = "";
    }
}
