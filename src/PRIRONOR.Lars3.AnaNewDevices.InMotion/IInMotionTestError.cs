namespace PRIRONOR.Lars3.AnaNewDevices.InMotion
{
    /// <summary>
    /// One row of the error list a test shows: the test step, then the error code, message, source
    /// and detail the instrument reported ("-" where it gave none).
    /// </summary>
    public interface IInMotionTestError
    {
        /// <summary>
        /// The test step that failed
        /// </summary>
        string ItemText1 { get; set; }

        /// <summary>
        /// The error code
        /// </summary>
        string ItemText2 { get; set; }

        /// <summary>
        /// The error message
        /// </summary>
        string ItemText3 { get; set; }

        /// <summary>
        /// The error source
        /// </summary>
        string ItemText4 { get; set; }

        /// <summary>
        /// The error detail
        /// </summary>
        string ItemText5 { get; set; }
    }
}
