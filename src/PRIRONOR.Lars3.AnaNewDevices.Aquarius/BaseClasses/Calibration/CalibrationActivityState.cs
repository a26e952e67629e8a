namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    /// States in the order the calibration activity is expected to move through.
    /// </summary>
    public enum CalibrationActivityState
    {
        /// <summary>The activity has not been initialized yet (default value).</summary>
        NotStarted,
        Initializing,
        SelectingCalibrationTools,
        SavingSelectedTools,
        Calibrating,
        Error,
        Finished
    }
}
