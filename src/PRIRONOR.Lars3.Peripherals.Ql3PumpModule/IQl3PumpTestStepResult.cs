namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{ 
    /// <summary>
    /// This interface defines the basic result of one measurement step
    /// </summary>
    public interface IQl3PumpTestStepResult
    {
        /// <summary>
        /// This text is used for identify this measurement step
        /// </summary>
        string IdentifierText { get; }

        /// <summary>
        /// The test result
        /// </summary>
        int Status { get; }
    }
}
