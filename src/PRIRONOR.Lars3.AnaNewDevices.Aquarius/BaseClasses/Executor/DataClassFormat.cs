namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Executor
{
    /// <summary>
    /// Selects which configuration file layout a test uses; the numeric values are explicit and
    /// must stay stable.
    /// </summary>
    public enum DataClassFormat
    {
        /// <summary>
        /// Zero is the default value, so an unset field reads as NoFormat.
        /// </summary>
        NoFormat = 0,
        /// <summary>
        /// Equals DataClassTest or DataClassExactTest configuration file.
        /// </summary>
        TestFormat = 1,
        /// <summary>
        /// Equals DataClassExactAdjust configuration file.
        /// </summary>
        AdjustFormat = 2,
        /// <summary>
        /// Equals DataClassTools configuration file.
        /// </summary>
        ToolFormat = 3,
        /// <summary>
        /// Equals DataClassInterfaceTest configuration file.
        /// </summary>
        InterfaceTestFormat = 4,
        /// <summary>
        /// Equals DataClassInputsTest configuration file.
        /// </summary>
        InputsTestFormat = 5,
        /// <summary>
        /// Explicitly 6, the next free value after InputsTestFormat.
        /// </summary>
        AdjustConductivityFormat = 6
    }
}
