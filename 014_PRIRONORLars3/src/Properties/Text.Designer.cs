namespace PRIRONOR.Lars3.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Text {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Text() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Properties.Text", typeof(Text).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Activity {
            get { return ResourceManager.GetString("Activity", resourceCulture); }
        }

        public static string AmbientTemperatureAdjustmentInstruction {
            get { return ResourceManager.GetString("AmbientTemperatureAdjustmentInstruction", resourceCulture); }
        }

        public static string AmbientTemperatureAdjustmentSuccess {
            get { return ResourceManager.GetString("AmbientTemperatureAdjustmentSuccess", resourceCulture); }
        }

        public static string ArgumentExceptionCannotBeEmpty {
            get { return ResourceManager.GetString("ArgumentExceptionCannotBeEmpty", resourceCulture); }
        }

        public static string ArgumentExceptionMaxCharacters {
            get { return ResourceManager.GetString("ArgumentExceptionMaxCharacters", resourceCulture); }
        }

        public static string ArgumentExceptionMinCharacters {
            get { return ResourceManager.GetString("ArgumentExceptionMinCharacters", resourceCulture); }
        }

        public static string AsFound {
            get { return ResourceManager.GetString("AsFound", resourceCulture); }
        }

        public static string AsLeft {
            get { return ResourceManager.GetString("AsLeft", resourceCulture); }
        }

        public static string AwaitingModeSwitchInstruction {
            get { return ResourceManager.GetString("AwaitingModeSwitchInstruction", resourceCulture); }
        }

        public static string CalibrationCertificatePerformed {
            get { return ResourceManager.GetString("CalibrationCertificatePerformed", resourceCulture); }
        }

        public static string Cancel {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string CancelConfirmationMessage {
            get { return ResourceManager.GetString("CancelConfirmationMessage", resourceCulture); }
        }

        public static string CancelConfirmationTitle {
            get { return ResourceManager.GetString("CancelConfirmationTitle", resourceCulture); }
        }

        public static string Check {
            get { return ResourceManager.GetString("Check", resourceCulture); }
        }

        public static string CheckList {
            get { return ResourceManager.GetString("CheckList", resourceCulture); }
        }

        public static string CleaningTask {
            get { return ResourceManager.GetString("CleaningTask", resourceCulture); }
        }

        public static string ClickAnyControlToContinue {
            get { return ResourceManager.GetString("ClickAnyControlToContinue", resourceCulture); }
        }

        public static string ClickAnyControlToContinueOrFinish {
            get { return ResourceManager.GetString("ClickAnyControlToContinueOrFinish", resourceCulture); }
        }

        public static string ClickFinishToCloseTheActivity {
            get { return ResourceManager.GetString("ClickFinishToCloseTheActivity", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ClickNextToSetTheLiftAndDosingModule {
            get { return ResourceManager.GetString("ClickNextToSetTheLiftAndDosingModule", resourceCulture); }
        }

        public static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        public static string CloseConfirmationMessage {
            get { return ResourceManager.GetString("CloseConfirmationMessage", resourceCulture); }
        }

        public static string CloseConfirmationTitle {
            get { return ResourceManager.GetString("CloseConfirmationTitle", resourceCulture); }
        }

        public static string ConfirmResultAndClickFinishToEndTheTask {
            get { return ResourceManager.GetString("ConfirmResultAndClickFinishToEndTheTask", resourceCulture); }
        }

        public static string ConnectionAttemptError {
            get { return ResourceManager.GetString("ConnectionAttemptError", resourceCulture); }
        }

        public static string CoreStateConnecting {
            get { return ResourceManager.GetString("CoreStateConnecting", resourceCulture); }
        }

        public static string CoreStateDisconnecting {
            get { return ResourceManager.GetString("CoreStateDisconnecting", resourceCulture); }
        }

        public static string CoreStateIdentifyingDevice {
            get { return ResourceManager.GetString("CoreStateIdentifyingDevice", resourceCulture); }
        }

        public static string CoreStateLoadingDevice {
            get { return ResourceManager.GetString("CoreStateLoadingDevice", resourceCulture); }
        }

        public static string CoreStateScanningForDevice {
            get { return ResourceManager.GetString("CoreStateScanningForDevice", resourceCulture); }
        }

        public static string CoreStateUninitialized {
            get { return ResourceManager.GetString("CoreStateUninitialized", resourceCulture); }
        }

        public static string CoreStateUnloadingDevice {
            get { return ResourceManager.GetString("CoreStateUnloadingDevice", resourceCulture); }
        }

        public static string CountDown {
            get { return ResourceManager.GetString("CountDown", resourceCulture); }
        }

        public static string DeviceInErrorState {
            get { return ResourceManager.GetString("DeviceInErrorState", resourceCulture); }
        }

        public static string DeviceNotinDSMReportNotPossible {
            get { return ResourceManager.GetString("DeviceNotinDSMReportNotPossible", resourceCulture); }
        }

        public static string DisconnectConfirmationMessage {
            get { return ResourceManager.GetString("DisconnectConfirmationMessage", resourceCulture); }
        }

        public static string DisconnectConfirmationTitle {
            get { return ResourceManager.GetString("DisconnectConfirmationTitle", resourceCulture); }
        }

        public static string DosingModuleIsReadyForTransportation {
            get { return ResourceManager.GetString("DosingModuleIsReadyForTransportation", resourceCulture); }
        }

        public static string DryerUnitNotAmbientTemperatureError {
            get { return ResourceManager.GetString("DryerUnitNotAmbientTemperatureError", resourceCulture); }
        }

        public static string EndOfDocument {
            get { return ResourceManager.GetString("EndOfDocument", resourceCulture); }
        }

        public static string Export {
            get { return ResourceManager.GetString("Export", resourceCulture); }
        }

        public static string Finish {
            get { return ResourceManager.GetString("Finish", resourceCulture); }
        }

        public static string FirmwareUpdateTitle {
            get { return ResourceManager.GetString("FirmwareUpdateTitle", resourceCulture); }
        }

        public static string GenerateReport {
            get { return ResourceManager.GetString("GenerateReport", resourceCulture); }
        }

        public static string InstrumentBusyError {
            get { return ResourceManager.GetString("InstrumentBusyError", resourceCulture); }
        }

        public static string InstrumentBusyInstruction {
            get { return ResourceManager.GetString("InstrumentBusyInstruction", resourceCulture); }
        }

        public static string MessageFromDevice {
            get { return ResourceManager.GetString("MessageFromDevice", resourceCulture); }
        }

        public static string Na {
            get { return ResourceManager.GetString("Na", resourceCulture); }
        }

        public static string Next {
            get { return ResourceManager.GetString("Next", resourceCulture); }
        }

        public static string NextTestingDate {
            get { return ResourceManager.GetString("NextTestingDate", resourceCulture); }
        }

        public static string NoReferenceResistorError {
            get { return ResourceManager.GetString("NoReferenceResistorError", resourceCulture); }
        }

        public static string NoTemperatureKitError {
            get { return ResourceManager.GetString("NoTemperatureKitError", resourceCulture); }
        }

        public static string NotAllowedCharacters {
            get { return ResourceManager.GetString("NotAllowedCharacters", resourceCulture); }
        }

        public static string Ok {
            get { return ResourceManager.GetString("Ok", resourceCulture); }
        }

        public static string OverPressureDetected {
            get { return ResourceManager.GetString("OverPressureDetected", resourceCulture); }
        }

        public static string PerformTasksStepByStep {
            get { return ResourceManager.GetString("PerformTasksStepByStep", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string PressureRelease {
            get { return ResourceManager.GetString("PressureRelease", resourceCulture); }
        }

        public static string Procedure {
            get { return ResourceManager.GetString("Procedure", resourceCulture); }
        }

        public static string QL3PumpTestCancelled {
            get { return ResourceManager.GetString("QL3PumpTestCancelled", resourceCulture); }
        }

        public static string QL3PumpTestFailed {
            get { return ResourceManager.GetString("QL3PumpTestFailed", resourceCulture); }
        }

        public static string QL3PumpTestPassed {
            get { return ResourceManager.GetString("QL3PumpTestPassed", resourceCulture); }
        }

        public static string QL3PumpTestStarted {
            get { return ResourceManager.GetString("QL3PumpTestStarted", resourceCulture); }
        }

        public static string ReferenceResistorCalibrationFailedError {
            get { return ResourceManager.GetString("ReferenceResistorCalibrationFailedError", resourceCulture); }
        }

        public static string ReferenceResistorCalibrationInstruction {
            get { return ResourceManager.GetString("ReferenceResistorCalibrationInstruction", resourceCulture); }
        }

        public static string ReferenceResistorCalibrationPassed {
            get { return ResourceManager.GetString("ReferenceResistorCalibrationPassed", resourceCulture); }
        }

        public static string ReferenceResistorMountedError {
            get { return ResourceManager.GetString("ReferenceResistorMountedError", resourceCulture); }
        }

        public static string RemarksTitle {
            get { return ResourceManager.GetString("RemarksTitle", resourceCulture); }
        }

        public static string RemarksTitleInternalUseOnly {
            get { return ResourceManager.GetString("RemarksTitleInternalUseOnly", resourceCulture); }
        }

        public static string RemoveTubeAndAdapter {
            get { return ResourceManager.GetString("RemoveTubeAndAdapter", resourceCulture); }
        }

        public static string ReportCreationFailed {
            get { return ResourceManager.GetString("ReportCreationFailed", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string Save {
            get { return ResourceManager.GetString("Save", resourceCulture); }
        }

        public static string SerialNumber {
            get { return ResourceManager.GetString("SerialNumber", resourceCulture); }
        }

        public static string SetNewPressureValue {
            get { return ResourceManager.GetString("SetNewPressureValue", resourceCulture); }
        }

        public static string SoftwareVersion {
            get { return ResourceManager.GetString("SoftwareVersion", resourceCulture); }
        }

        public static string Start {
            get { return ResourceManager.GetString("Start", resourceCulture); }
        }

        public static string StartThePumpTest {
            get { return ResourceManager.GetString("StartThePumpTest", resourceCulture); }
        }

        public static string Status {
            get { return ResourceManager.GetString("Status", resourceCulture); }
        }

        public static string Summary {
            get { return ResourceManager.GetString("Summary", resourceCulture); }
        }

        public static string Suspend {
            get { return ResourceManager.GetString("Suspend", resourceCulture); }
        }

        public static string SwitchingToServiceModeInstruction {
            get { return ResourceManager.GetString("SwitchingToServiceModeInstruction", resourceCulture); }
        }

        public static string SystemLeakage {
            get { return ResourceManager.GetString("SystemLeakage", resourceCulture); }
        }

        public static string TemperatureKitNotAmbientTemperatureError {
            get { return ResourceManager.GetString("TemperatureKitNotAmbientTemperatureError", resourceCulture); }
        }

        public static string TemperatureResistorAdjustmentFailedError {
            get { return ResourceManager.GetString("TemperatureResistorAdjustmentFailedError", resourceCulture); }
        }

        public static string TemperatureResistorAdjustmentInstruction {
            get { return ResourceManager.GetString("TemperatureResistorAdjustmentInstruction", resourceCulture); }
        }

        public static string TemperatureResistorAdjustmentSuccess {
            get { return ResourceManager.GetString("TemperatureResistorAdjustmentSuccess", resourceCulture); }
        }

        public static string TestingDate {
            get { return ResourceManager.GetString("TestingDate", resourceCulture); }
        }

        public static string TextValue {
            get { return ResourceManager.GetString("TextValue", resourceCulture); }
        }

        public static string TypeDataTitle {
            get { return ResourceManager.GetString("TypeDataTitle", resourceCulture); }
        }

        public static string VisualChecksAndCleaning {
            get { return ResourceManager.GetString("VisualChecksAndCleaning", resourceCulture); }
        }
    }
}
