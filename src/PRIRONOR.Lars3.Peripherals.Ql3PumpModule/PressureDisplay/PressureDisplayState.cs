namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.PressureDisplay
{
    /// <summary>
    /// Describes the states of <see cref="Ql3PumpModule"/>'s <see cref="PumpPressureDisplay"/> visual indicator.
    /// </summary>
    public enum PressureDisplayState
    {
        /// <summary>
        /// Regular display of gauged pressure.
        /// </summary>
        DisplayingPressure,
        /// <summary>
        /// Error display if the module is not communicating.
        /// </summary>
        Offline
    }
}
