namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Properties {

    /// <summary>
    ///   The keys of MoistureAnalyzerText that the code reads and its Designer.cs does not hold.
    /// </summary>
    public partial class MoistureAnalyzerText {

        /// <summary>
        ///   Looks up a localized string similar to Remove the reference resistor, mount the temperature kit at ambient temperature and start the ambient temperature adjustment.
        /// </summary>
        public static string AmbientTemperatureAdjustmentInstruction {
            get {
                return ResourceManager.GetString("AmbientTemperatureAdjustmentInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The ambient temperature adjustment passed.
        /// </summary>
        public static string AmbientTemperatureAdjustmentSuccess {
            get {
                return ResourceManager.GetString("AmbientTemperatureAdjustmentSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Backlight Test
        /// </summary>
        public static string BacklightTest {
            get {
                return ResourceManager.GetString("BacklightTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Buzzer Test
        /// </summary>
        public static string BuzzerTest {
            get {
                return ResourceManager.GetString("BuzzerTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open and close the side door, check that it moves freely and enter the result.
        /// </summary>
        public static string DoorTestActivityInstruction {
            get {
                return ResourceManager.GetString("DoorTestActivityInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The dryer unit is not at ambient temperature. Let it cool down and try again.
        /// </summary>
        public static string DryerUnitNotAmbientTemperatureError {
            get {
                return ResourceManager.GetString("DryerUnitNotAmbientTemperatureError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty the weighing pan and close the heating module.
        /// </summary>
        public static string EmptyWeighingPanAndCloseInstruction {
            get {
                return ResourceManager.GetString("EmptyWeighingPanAndCloseInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Run the fan off, at half and at full power, check it and enter the result.
        /// </summary>
        public static string FanTestActivityInstruction {
            get {
                return ResourceManager.GetString("FanTestActivityInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fan Test
        /// </summary>
        public static string FanTestActivityTitle {
            get {
                return ResourceManager.GetString("FanTestActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Heater Diagnose
        /// </summary>
        public static string HeaterDiagnoseActivityTitle {
            get {
                return ResourceManager.GetString("HeaterDiagnoseActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close the heating module cover and proceed.
        /// </summary>
        public static string HeaterDiagnoseCoverInstruction {
            get {
                return ResourceManager.GetString("HeaterDiagnoseCoverInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The heating module is closed. Set a heater temperature to check the heater.
        /// </summary>
        public static string HeaterDiagnoseStartInstruction {
            get {
                return ResourceManager.GetString("HeaterDiagnoseStartInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mass Storage Device
        /// </summary>
        public static string MassStorageDevice {
            get {
                return ResourceManager.GetString("MassStorageDevice", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to At most {0} decimal places are allowed.
        /// </summary>
        public static string MaxDecimalPlacesAllowed {
            get {
                return ResourceManager.GetString("MaxDecimalPlacesAllowed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No reference resistor found. Mount the reference resistor.
        /// </summary>
        public static string NoReferenceResistorError {
            get {
                return ResourceManager.GetString("NoReferenceResistorError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No temperature kit found. Mount the temperature kit.
        /// </summary>
        public static string NoTemperatureKitError {
            get {
                return ResourceManager.GetString("NoTemperatureKitError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reference Resistor Adjustment
        /// </summary>
        public static string ReferenceResistorActivityTitle {
            get {
                return ResourceManager.GetString("ReferenceResistorActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reference resistor calibration failed.
        /// </summary>
        public static string ReferenceResistorCalibrationFailedError {
            get {
                return ResourceManager.GetString("ReferenceResistorCalibrationFailedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Mount the reference resistor and start the reference resistor calibration.
        /// </summary>
        public static string ReferenceResistorCalibrationInstruction {
            get {
                return ResourceManager.GetString("ReferenceResistorCalibrationInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reference resistor calibration passed.
        /// </summary>
        public static string ReferenceResistorCalibrationPassed {
            get {
                return ResourceManager.GetString("ReferenceResistorCalibrationPassed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The reference resistor is still mounted. Remove it.
        /// </summary>
        public static string ReferenceResistorMountedError {
            get {
                return ResourceManager.GetString("ReferenceResistorMountedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Screen Test
        /// </summary>
        public static string ScreenTest {
            get {
                return ResourceManager.GetString("ScreenTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temperature Adjustment
        /// </summary>
        public static string TemperatureAdjustmentActivityTitle {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temperature Adjustment Based on Test Result
        /// </summary>
        public static string TemperatureAdjustmentBasedOnTestResultActivityTitle {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentBasedOnTestResultActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The temperature adjustment failed. Repeat the adjustment.
        /// </summary>
        public static string TemperatureAdjustmentFailed {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentFailed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The temperature adjustment failed. End the adjustment on the instrument.
        /// </summary>
        public static string TemperatureAdjustmentFailedEnd {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentFailedEnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Follow the steps, run the temperature adjustment on the terminal and enter the result.
        /// </summary>
        public static string TemperatureAdjustmentInstruction {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Follow the steps, run the temperature adjustment and enter the result.
        /// </summary>
        public static string TemperatureAdjustmentInstructionNoTerminal {
            get {
                return ResourceManager.GetString("TemperatureAdjustmentInstructionNoTerminal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The temperature kit is not at ambient temperature.
        /// </summary>
        public static string TemperatureKitNotAmbientTemperatureError {
            get {
                return ResourceManager.GetString("TemperatureKitNotAmbientTemperatureError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The temperature resistor adjustment failed.
        /// </summary>
        public static string TemperatureResistorAdjustmentFailedError {
            get {
                return ResourceManager.GetString("TemperatureResistorAdjustmentFailedError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Keep the reference resistor mounted and start the temperature resistor adjustment.
        /// </summary>
        public static string TemperatureResistorAdjustmentInstruction {
            get {
                return ResourceManager.GetString("TemperatureResistorAdjustmentInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The temperature resistor adjustment passed.
        /// </summary>
        public static string TemperatureResistorAdjustmentSuccess {
            get {
                return ResourceManager.GetString("TemperatureResistorAdjustmentSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Temperature Test
        /// </summary>
        public static string TemperatureTestActivityTitle {
            get {
                return ResourceManager.GetString("TemperatureTestActivityTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Follow the steps, run the temperature test on the terminal and enter the result.
        /// </summary>
        public static string TemperatureTestInstruction {
            get {
                return ResourceManager.GetString("TemperatureTestInstruction", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Follow the steps, run the temperature test and enter the result.
        /// </summary>
        public static string TemperatureTestInstructionNoTerminal {
            get {
                return ResourceManager.GetString("TemperatureTestInstructionNoTerminal", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Terminal Test
        /// </summary>
        public static string TerminalTestTitle {
            get {
                return ResourceManager.GetString("TerminalTestTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Touch Adjustment
        /// </summary>
        public static string TouchAdjustment {
            get {
                return ResourceManager.GetString("TouchAdjustment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The value must be between {0} and {1}.
        /// </summary>
        public static string ValueMustBeBetween {
            get {
                return ResourceManager.GetString("ValueMustBeBetween", resourceCulture);
            }
        }
    }
}
