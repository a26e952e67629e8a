namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber
{
    /// <summary>
    /// Describes all states used in serial number handling
    /// </summary>
    public enum SerialNumberState
    {
        /// <summary>
        /// Get the serial number input from user
        /// </summary>
        Editing,
        /// <summary>
        /// Switch to remote control mode and wait for pump response
        /// </summary>
        SwitchingMode,
        /// <summary>
        /// This member sits between SwitchingMode and Loading. The members have no explicit values,
        /// so their order sets their numbers: inserting or moving one shifts every later value.
        /// </summary>
        AwaitingModeSwitch,
        /// <summary>
        /// Both <see cref="Editing"/> and <see cref="SwitchingMode"/> are successful, load the valid serial number into tester and go back to local mode
        /// </summary>
        Loading,
        /// <summary>
        /// This step has gone wrong, try again
        /// </summary>
        Error,
        /// <summary>
        /// Everything past was all right
        /// </summary>
        Finished
    }
}
