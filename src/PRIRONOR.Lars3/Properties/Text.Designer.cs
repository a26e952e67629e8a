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

        public static string Air {
            get { return ResourceManager.GetString("Air", resourceCulture); }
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

        public static string ArgumentExceptionInputNotValid {
            get { return ResourceManager.GetString("ArgumentExceptionInputNotValid", resourceCulture); }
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

        public static string Attention {
            get { return ResourceManager.GetString("Attention", resourceCulture); }
        }

        public static string AwaitingModeSwitchInstruction {
            get { return ResourceManager.GetString("AwaitingModeSwitchInstruction", resourceCulture); }
        }

        public static string Base {
            get { return ResourceManager.GetString("Base", resourceCulture); }
        }

        public static string BaseUnitTitle {
            get { return ResourceManager.GetString("BaseUnitTitle", resourceCulture); }
        }

        public static string CH {
            get { return ResourceManager.GetString("CH", resourceCulture); }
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

        public static string Canceled {
            get { return ResourceManager.GetString("Canceled", resourceCulture); }
        }

        public static string CertificateFrontPageTitle {
            get { return ResourceManager.GetString("CertificateFrontPageTitle", resourceCulture); }
        }

        public static string CertificateReportProcedure {
            get { return ResourceManager.GetString("CertificateReportProcedure", resourceCulture); }
        }

        public static string CertificationNumber {
            get { return ResourceManager.GetString("CertificationNumber", resourceCulture); }
        }

        public static string CertificationTools {
            get { return ResourceManager.GetString("CertificationTools", resourceCulture); }
        }

        public static string CertifiedDigitalVoltmeter {
            get { return ResourceManager.GetString("CertifiedDigitalVoltmeter", resourceCulture); }
        }

        public static string CertifiedValue {
            get { return ResourceManager.GetString("CertifiedValue", resourceCulture); }
        }

        public static string Channel {
            get { return ResourceManager.GetString("Channel", resourceCulture); }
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

        public static string ClickFinishToSaveTheResults {
            get { return ResourceManager.GetString("ClickFinishToSaveTheResults", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ClickNextToCreateTheReport {
            get { return ResourceManager.GetString("ClickNextToCreateTheReport", resourceCulture); }
        }

        public static string ClickNextToSetTheLiftAndDosingModule {
            get { return ResourceManager.GetString("ClickNextToSetTheLiftAndDosingModule", resourceCulture); }
        }

        public static string ClickStartToRunTheMethod {
            get { return ResourceManager.GetString("ClickStartToRunTheMethod", resourceCulture); }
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

        public static string Connect {
            get { return ResourceManager.GetString("Connect", resourceCulture); }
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

        public static string DateOfCertification {
            get { return ResourceManager.GetString("DateOfCertification", resourceCulture); }
        }

        public static string Designation {
            get { return ResourceManager.GetString("Designation", resourceCulture); }
        }

        public static string DeviceInErrorState {
            get { return ResourceManager.GetString("DeviceInErrorState", resourceCulture); }
        }

        public static string DeviceNotinDSMReportNotPossible {
            get { return ResourceManager.GetString("DeviceNotinDSMReportNotPossible", resourceCulture); }
        }

        public static string Disconnect {
            get { return ResourceManager.GetString("Disconnect", resourceCulture); }
        }

        public static string DisconnectConfirmationMessage {
            get { return ResourceManager.GetString("DisconnectConfirmationMessage", resourceCulture); }
        }

        public static string DisconnectConfirmationTitle {
            get { return ResourceManager.GetString("DisconnectConfirmationTitle", resourceCulture); }
        }

        public static string DmmOptionalTitle {
            get { return ResourceManager.GetString("DmmOptionalTitle", resourceCulture); }
        }

        public static string DoCapVerificationTitle {
            get { return ResourceManager.GetString("DoCapVerificationTitle", resourceCulture); }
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

        public static string ExpectedValue {
            get { return ResourceManager.GetString("ExpectedValue", resourceCulture); }
        }

        public static string Export {
            get { return ResourceManager.GetString("Export", resourceCulture); }
        }

        public static string Failed {
            get { return ResourceManager.GetString("Failed", resourceCulture); }
        }

        public static string Finish {
            get { return ResourceManager.GetString("Finish", resourceCulture); }
        }

        public static string FirmwareUpdateTitle {
            get { return ResourceManager.GetString("FirmwareUpdateTitle", resourceCulture); }
        }

        public static string FunctionalTestReportProcedure {
            get { return ResourceManager.GetString("FunctionalTestReportProcedure", resourceCulture); }
        }

        public static string FunctionalTestReportTitle {
            get { return ResourceManager.GetString("FunctionalTestReportTitle", resourceCulture); }
        }

        public static string FunctionalTestsTitle {
            get { return ResourceManager.GetString("FunctionalTestsTitle", resourceCulture); }
        }

        public static string GenerateReport {
            get { return ResourceManager.GetString("GenerateReport", resourceCulture); }
        }

        public static string HardwareVersion {
            get { return ResourceManager.GetString("HardwareVersion", resourceCulture); }
        }

        public static string InstrumentBusyError {
            get { return ResourceManager.GetString("InstrumentBusyError", resourceCulture); }
        }

        public static string InstrumentBusyInstruction {
            get { return ResourceManager.GetString("InstrumentBusyInstruction", resourceCulture); }
        }

        public static string InstrumentInformation {
            get { return ResourceManager.GetString("InstrumentInformation", resourceCulture); }
        }

        public static string InstrumentSoftware {
            get { return ResourceManager.GetString("InstrumentSoftware", resourceCulture); }
        }

        public static string InterfaceTest {
            get { return ResourceManager.GetString("InterfaceTest", resourceCulture); }
        }

        public static string MaintenanceReportProcedure {
            get { return ResourceManager.GetString("MaintenanceReportProcedure", resourceCulture); }
        }

        public static string MaintenanceReportTitle {
            get { return ResourceManager.GetString("MaintenanceReportTitle", resourceCulture); }
        }

        public static string Manufacturer {
            get { return ResourceManager.GetString("Manufacturer", resourceCulture); }
        }

        public static string MaxTolerance {
            get { return ResourceManager.GetString("MaxTolerance", resourceCulture); }
        }

        public static string MeasuredValue {
            get { return ResourceManager.GetString("MeasuredValue", resourceCulture); }
        }

        public static string MessageFromDevice {
            get { return ResourceManager.GetString("MessageFromDevice", resourceCulture); }
        }

        public static string MeterCalibrationKit {
            get { return ResourceManager.GetString("MeterCalibrationKit", resourceCulture); }
        }

        public static string MethodCancelled {
            get { return ResourceManager.GetString("MethodCancelled", resourceCulture); }
        }

        public static string MethodFinished {
            get { return ResourceManager.GetString("MethodFinished", resourceCulture); }
        }

        public static string Module {
            get { return ResourceManager.GetString("Module", resourceCulture); }
        }

        public static string Modules {
            get { return ResourceManager.GetString("Modules", resourceCulture); }
        }

        public static string NA {
            get { return ResourceManager.GetString("NA", resourceCulture); }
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

        public static string NoCleaningRepairOrAdjustment {
            get { return ResourceManager.GetString("NoCleaningRepairOrAdjustment", resourceCulture); }
        }

        public static string NoInfo {
            get { return ResourceManager.GetString("NoInfo", resourceCulture); }
        }

        public static string NoReferenceResistorError {
            get { return ResourceManager.GetString("NoReferenceResistorError", resourceCulture); }
        }

        public static string NoTemperatureKitError {
            get { return ResourceManager.GetString("NoTemperatureKitError", resourceCulture); }
        }

        public static string NominalValue {
            get { return ResourceManager.GetString("NominalValue", resourceCulture); }
        }

        public static string NotAllowedCharacters {
            get { return ResourceManager.GetString("NotAllowedCharacters", resourceCulture); }
        }

        public static string NotAvailable {
            get { return ResourceManager.GetString("NotAvailable", resourceCulture); }
        }

        public static string Ok {
            get { return ResourceManager.GetString("Ok", resourceCulture); }
        }

        public static string OverPressureDetected {
            get { return ResourceManager.GetString("OverPressureDetected", resourceCulture); }
        }

        public static string Passed {
            get { return ResourceManager.GetString("Passed", resourceCulture); }
        }

        public static string PerformTasksStepByStep {
            get { return ResourceManager.GetString("PerformTasksStepByStep", resourceCulture); }
        }

        public static string PhotometricAccuracy {
            get { return ResourceManager.GetString("PhotometricAccuracy", resourceCulture); }
        }

        public static string PhotometricNoise {
            get { return ResourceManager.GetString("PhotometricNoise", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string PressureRelease {
            get { return ResourceManager.GetString("PressureRelease", resourceCulture); }
        }

        public static string PressureSensor {
            get { return ResourceManager.GetString("PressureSensor", resourceCulture); }
        }

        public static string PressureValue {
            get { return ResourceManager.GetString("PressureValue", resourceCulture); }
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

        public static string Replace {
            get { return ResourceManager.GetString("Replace", resourceCulture); }
        }

        public static string ReportCreationFailed {
            get { return ResourceManager.GetString("ReportCreationFailed", resourceCulture); }
        }

        public static string ReportIsSuccessfullySendToDsmMyWork {
            get { return ResourceManager.GetString("ReportIsSuccessfullySendToDsmMyWork", resourceCulture); }
        }

        public static string Requirement {
            get { return ResourceManager.GetString("Requirement", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string SN {
            get { return ResourceManager.GetString("SN", resourceCulture); }
        }

        public static string Save {
            get { return ResourceManager.GetString("Save", resourceCulture); }
        }

        public static string SensorInputs {
            get { return ResourceManager.GetString("SensorInputs", resourceCulture); }
        }

        public static string SerialNumber {
            get { return ResourceManager.GetString("SerialNumber", resourceCulture); }
        }

        public static string SetNewPressureValue {
            get { return ResourceManager.GetString("SetNewPressureValue", resourceCulture); }
        }

        public static string SevenConductivityIsfetKit {
            get { return ResourceManager.GetString("SevenConductivityIsfetKit", resourceCulture); }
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

        public static string StirrerTest {
            get { return ResourceManager.GetString("StirrerTest", resourceCulture); }
        }

        public static string StirrerTestIsSuccessful {
            get { return ResourceManager.GetString("StirrerTestIsSuccessful", resourceCulture); }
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

        public static string Task {
            get { return ResourceManager.GetString("Task", resourceCulture); }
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

        public static string TestReferenceMaterial {
            get { return ResourceManager.GetString("TestReferenceMaterial", resourceCulture); }
        }

        public static string TestingDate {
            get { return ResourceManager.GetString("TestingDate", resourceCulture); }
        }

        public static string TextValue {
            get { return ResourceManager.GetString("TextValue", resourceCulture); }
        }

        public static string TheExpiryDateMustBeInTheFuture {
            get { return ResourceManager.GetString("TheExpiryDateMustBeInTheFuture", resourceCulture); }
        }

        public static string Timeout {
            get { return ResourceManager.GetString("Timeout", resourceCulture); }
        }

        public static string Type {
            get { return ResourceManager.GetString("Type", resourceCulture); }
        }

        public static string TypeDataTitle {
            get { return ResourceManager.GetString("TypeDataTitle", resourceCulture); }
        }

        public static string VerificationAndFunctionalChecks {
            get { return ResourceManager.GetString("VerificationAndFunctionalChecks", resourceCulture); }
        }

        public static string VisualChecksAndCleaning {
            get { return ResourceManager.GetString("VisualChecksAndCleaning", resourceCulture); }
        }

        public static string VisualInspectionAndCleaningChapterTitle {
            get { return ResourceManager.GetString("VisualInspectionAndCleaningChapterTitle", resourceCulture); }
        }

        public static string oDoSensorCapExpiryDate {
            get { return ResourceManager.GetString("oDoSensorCapExpiryDate", resourceCulture); }
        }
    }
}
