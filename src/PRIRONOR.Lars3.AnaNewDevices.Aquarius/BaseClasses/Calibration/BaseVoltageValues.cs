namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration
{
    /// <summary>
    /// The three base voltages of the DSens calibration, valued as the index of their sequence in
    /// LarsPolarizedDSensCalibrationRecord.sequence_calibration_parameters (DSensCalibrationSettings
    /// writes them in the order -2000 mV, 0 mV, 2000 mV).
    /// </summary>
    public enum BaseVoltageValues
    {
        /// <summary>-2000 mV, the first sequence.</summary>
        NegativeBaseVoltage = 0,

        /// <summary>0 mV, the second sequence.</summary>
        ZeroBaseVoltage = 1,

        /// <summary>2000 mV, the third sequence.</summary>
        PositiveBaseVoltage = 2
    }
}
