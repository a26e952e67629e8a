namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    /// <summary>
    /// Stores data to one CoverUp test result item.
    /// </summary>
    public struct CoverUpTestResult
    {
        /// <summary>
        /// Gets the parameter description.
        /// </summary>
        public string ParameterDescription { get; set; }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        public string ValueString { get; set; }

        /// <summary>
        /// Gets the values used as measuring criteria.
        /// </summary>
        public string ToleranceCriterionString { get; set; }

        /// <summary>
        /// Gets the result compared to exceeded tolerance value of measured value(s).
        /// </summary>
        public bool PastFailedStatus { get; set; }
    }
}
