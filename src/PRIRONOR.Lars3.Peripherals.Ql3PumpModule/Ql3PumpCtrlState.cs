namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule
{
    /// <summary>
    /// This enum is used for define the current state of pump control.
    /// </summary>
    public enum Ql3PumpCtrlState
    {
        /// <summary>
        /// The init state.
        /// </summary>
        Ready,

        /// <summary>
        /// The pump module is running.
        /// </summary>
        Running,

        /// <summary>
        /// The pump module is reporting an error.
        /// </summary>
        Error,

        /// <summary>
        /// A test is in running state
        /// </summary>
        TestIsRunning,

        /// <summary>
        /// Wrong parameter has been passed to a command.
        /// </summary>
        WrongParameter,

        /// <summary>
        /// Leakage error occurred.
        /// </summary>
        LeakageErrorState,

        /// <summary>
        /// Over pressure error occurred.
        /// </summary>
        OverPressureState
    }
}
