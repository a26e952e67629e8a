namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class NineFocusText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal NineFocusText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText", typeof(NineFocusText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AdjustmentsGroupTitle {
            get { return ResourceManager.GetString("AdjustmentsGroupTitle", resourceCulture); }
        }

        public static string AdjustmentsTitle {
            get { return ResourceManager.GetString("AdjustmentsTitle", resourceCulture); }
        }

        public static string AmmCondAdjustmentTitle {
            get { return ResourceManager.GetString("AmmCondAdjustmentTitle", resourceCulture); }
        }

        public static string AmmCondCalibrationTitle {
            get { return ResourceManager.GetString("AmmCondCalibrationTitle", resourceCulture); }
        }

        public static string AmmCondMaintenanceTitle {
            get { return ResourceManager.GetString("AmmCondMaintenanceTitle", resourceCulture); }
        }

        public static string AmmCondTestTitle {
            get { return ResourceManager.GetString("AmmCondTestTitle", resourceCulture); }
        }

        public static string AmmPhRedoxIonAdjustmentTitle {
            get { return ResourceManager.GetString("AmmPhRedoxIonAdjustmentTitle", resourceCulture); }
        }

        public static string AmmPhRedoxIonCalibrationTitle {
            get { return ResourceManager.GetString("AmmPhRedoxIonCalibrationTitle", resourceCulture); }
        }

        public static string AmmPhRedoxIonTestTitle {
            get { return ResourceManager.GetString("AmmPhRedoxIonTestTitle", resourceCulture); }
        }

        public static string AsFound {
            get { return ResourceManager.GetString("AsFound", resourceCulture); }
        }

        public static string AsLeft {
            get { return ResourceManager.GetString("AsLeft", resourceCulture); }
        }

        public static string Base {
            get { return ResourceManager.GetString("Base", resourceCulture); }
        }

        public static string BaseChecks {
            get { return ResourceManager.GetString("BaseChecks", resourceCulture); }
        }

        public static string BaseUnitTitle {
            get { return ResourceManager.GetString("BaseUnitTitle", resourceCulture); }
        }

        public static string BeepTest {
            get { return ResourceManager.GetString("BeepTest", resourceCulture); }
        }

        public static string BuiltInDmmTitle {
            get { return ResourceManager.GetString("BuiltInDmmTitle", resourceCulture); }
        }

        public static string CH {
            get { return ResourceManager.GetString("CH", resourceCulture); }
        }

        public static string CLickNextToStore {
            get { return ResourceManager.GetString("CLickNextToStore", resourceCulture); }
        }

        public static string CalibrationRunningWaitingForTheResult {
            get { return ResourceManager.GetString("CalibrationRunningWaitingForTheResult", resourceCulture); }
        }

        public static string CalibrationTitle {
            get { return ResourceManager.GetString("CalibrationTitle", resourceCulture); }
        }

        public static string CalibrationsGroupTitle {
            get { return ResourceManager.GetString("CalibrationsGroupTitle", resourceCulture); }
        }

        public static string CancelTheWorkflow {
            get { return ResourceManager.GetString("CancelTheWorkflow", resourceCulture); }
        }

        public static string Cancelled {
            get { return ResourceManager.GetString("Cancelled", resourceCulture); }
        }

        public static string CertificateUserRightsError {
            get { return ResourceManager.GetString("CertificateUserRightsError", resourceCulture); }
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

        public static string CheckAndAdjustInstruction {
            get { return ResourceManager.GetString("CheckAndAdjustInstruction", resourceCulture); }
        }

        public static string CheckAndCalibrationInstruction {
            get { return ResourceManager.GetString("CheckAndCalibrationInstruction", resourceCulture); }
        }

        public static string CheckAndTestInstruction {
            get { return ResourceManager.GetString("CheckAndTestInstruction", resourceCulture); }
        }

        public static string ChecklistsGroupTitle {
            get { return ResourceManager.GetString("ChecklistsGroupTitle", resourceCulture); }
        }

        public static string ClickCancel {
            get { return ResourceManager.GetString("ClickCancel", resourceCulture); }
        }

        public static string ClickTheAdjustmentButtons {
            get { return ResourceManager.GetString("ClickTheAdjustmentButtons", resourceCulture); }
        }

        public static string ClickTheCalibrationButtons {
            get { return ResourceManager.GetString("ClickTheCalibrationButtons", resourceCulture); }
        }

        public static string ClickTheTestButton {
            get { return ResourceManager.GetString("ClickTheTestButton", resourceCulture); }
        }

        public static string ClickTheTestButtons {
            get { return ResourceManager.GetString("ClickTheTestButtons", resourceCulture); }
        }

        public static string ClickTheTestWithSelectionButton {
            get { return ResourceManager.GetString("ClickTheTestWithSelectionButton", resourceCulture); }
        }

        public static string ClickTheWithSelectionButton {
            get { return ResourceManager.GetString("ClickTheWithSelectionButton", resourceCulture); }
        }

        public static string ClickTheWithSelectionCalibrationButton {
            get { return ResourceManager.GetString("ClickTheWithSelectionCalibrationButton", resourceCulture); }
        }

        public static string ClosingSteps {
            get { return ResourceManager.GetString("ClosingSteps", resourceCulture); }
        }

        public static string ClosingTasks {
            get { return ResourceManager.GetString("ClosingTasks", resourceCulture); }
        }

        public static string Conductivity {
            get { return ResourceManager.GetString("Conductivity", resourceCulture); }
        }

        public static string ConductivityInput {
            get { return ResourceManager.GetString("ConductivityInput", resourceCulture); }
        }

        public static string ConductivitySensorCheck {
            get { return ResourceManager.GetString("ConductivitySensorCheck", resourceCulture); }
        }

        public static string ConfirmFinalSteps {
            get { return ResourceManager.GetString("ConfirmFinalSteps", resourceCulture); }
        }

        public static string ConnectorCheck {
            get { return ResourceManager.GetString("ConnectorCheck", resourceCulture); }
        }

        public static string CorrectDateTimeIsSet {
            get { return ResourceManager.GetString("CorrectDateTimeIsSet", resourceCulture); }
        }

        public static string CurrentValue {
            get { return ResourceManager.GetString("CurrentValue", resourceCulture); }
        }

        public static string DateOfCertification {
            get { return ResourceManager.GetString("DateOfCertification", resourceCulture); }
        }

        public static string DefineModules {
            get { return ResourceManager.GetString("DefineModules", resourceCulture); }
        }

        public static string Designation {
            get { return ResourceManager.GetString("Designation", resourceCulture); }
        }

        public static string DeviceDataGroupTitle {
            get { return ResourceManager.GetString("DeviceDataGroupTitle", resourceCulture); }
        }

        public static string DigitalInputIsFunctional {
            get { return ResourceManager.GetString("DigitalInputIsFunctional", resourceCulture); }
        }

        public static string DigitalInputTest {
            get { return ResourceManager.GetString("DigitalInputTest", resourceCulture); }
        }

        public static string DigitalVoltMeter {
            get { return ResourceManager.GetString("DigitalVoltMeter", resourceCulture); }
        }

        public static string DisplayColorTest {
            get { return ResourceManager.GetString("DisplayColorTest", resourceCulture); }
        }

        public static string DisplayTouchTest {
            get { return ResourceManager.GetString("DisplayTouchTest", resourceCulture); }
        }

        public static string DmmDigitalInputTest {
            get { return ResourceManager.GetString("DmmDigitalInputTest", resourceCulture); }
        }

        public static string DmmOptionalTitle {
            get { return ResourceManager.GetString("DmmOptionalTitle", resourceCulture); }
        }

        public static string DoCapVerificationTitle {
            get { return ResourceManager.GetString("DoCapVerificationTitle", resourceCulture); }
        }

        public static string DoNotCloseThisTaskUntilTheUpdateHasFinished {
            get { return ResourceManager.GetString("DoNotCloseThisTaskUntilTheUpdateHasFinished", resourceCulture); }
        }

        public static string ElectrodeArm {
            get { return ResourceManager.GetString("ElectrodeArm", resourceCulture); }
        }

        public static string ElectrodeArmConditionCheck {
            get { return ResourceManager.GetString("ElectrodeArmConditionCheck", resourceCulture); }
        }

        public static string EmptyString {
            get { return ResourceManager.GetString("EmptyString", resourceCulture); }
        }

        public static string EthernetTest {
            get { return ResourceManager.GetString("EthernetTest", resourceCulture); }
        }

        public static string ExpectedValue {
            get { return ResourceManager.GetString("ExpectedValue", resourceCulture); }
        }

        public static string ExternalNtc30k {
            get { return ResourceManager.GetString("ExternalNtc30k", resourceCulture); }
        }

        public static string ExternalTemperatureInput {
            get { return ResourceManager.GetString("ExternalTemperatureInput", resourceCulture); }
        }

        public static string Fail {
            get { return ResourceManager.GetString("Fail", resourceCulture); }
        }

        public static string FinishMaintenanceAsDescribedBelow {
            get { return ResourceManager.GetString("FinishMaintenanceAsDescribedBelow", resourceCulture); }
        }

        public static string FinishWorkflowAndAddMissingFiles {
            get { return ResourceManager.GetString("FinishWorkflowAndAddMissingFiles", resourceCulture); }
        }

        public static string FunctionTest {
            get { return ResourceManager.GetString("FunctionTest", resourceCulture); }
        }

        public static string FunctionalTestReportProcedure {
            get { return ResourceManager.GetString("FunctionalTestReportProcedure", resourceCulture); }
        }

        public static string FunctionalTestReportTitle {
            get { return ResourceManager.GetString("FunctionalTestReportTitle", resourceCulture); }
        }

        public static string FunctionalTestReportUserRightsError {
            get { return ResourceManager.GetString("FunctionalTestReportUserRightsError", resourceCulture); }
        }

        public static string FunctionalTestTitle {
            get { return ResourceManager.GetString("FunctionalTestTitle", resourceCulture); }
        }

        public static string FunctionalTestWorkflowInstructionDocName {
            get { return ResourceManager.GetString("FunctionalTestWorkflowInstructionDocName", resourceCulture); }
        }

        public static string FunctionalTestsAsLeft {
            get { return ResourceManager.GetString("FunctionalTestsAsLeft", resourceCulture); }
        }

        public static string FunctionalTestsTitle {
            get { return ResourceManager.GetString("FunctionalTestsTitle", resourceCulture); }
        }

        public static string HardKeysTest {
            get { return ResourceManager.GetString("HardKeysTest", resourceCulture); }
        }

        public static string HousingCheck {
            get { return ResourceManager.GetString("HousingCheck", resourceCulture); }
        }

        public static string InclNtc30k {
            get { return ResourceManager.GetString("InclNtc30k", resourceCulture); }
        }

        public static string Instrument {
            get { return ResourceManager.GetString("Instrument", resourceCulture); }
        }

        public static string InstrumentInformation {
            get { return ResourceManager.GetString("InstrumentInformation", resourceCulture); }
        }

        public static string InstrumentParameterChecks {
            get { return ResourceManager.GetString("InstrumentParameterChecks", resourceCulture); }
        }

        public static string InstrumentSoftware {
            get { return ResourceManager.GetString("InstrumentSoftware", resourceCulture); }
        }

        public static string InterfaceTest {
            get { return ResourceManager.GetString("InterfaceTest", resourceCulture); }
        }

        public static string InternalNtc30k {
            get { return ResourceManager.GetString("InternalNtc30k", resourceCulture); }
        }

        public static string InternalTemperatureInput {
            get { return ResourceManager.GetString("InternalTemperatureInput", resourceCulture); }
        }

        public static string MaintenancePreparationInstruction {
            get { return ResourceManager.GetString("MaintenancePreparationInstruction", resourceCulture); }
        }

        public static string MaintenanceReportProcedure {
            get { return ResourceManager.GetString("MaintenanceReportProcedure", resourceCulture); }
        }

        public static string MaintenanceReportTitle {
            get { return ResourceManager.GetString("MaintenanceReportTitle", resourceCulture); }
        }

        public static string MaintenanceTitle {
            get { return ResourceManager.GetString("MaintenanceTitle", resourceCulture); }
        }

        public static string MaintenanceWorkflowInstructionDocName {
            get { return ResourceManager.GetString("MaintenanceWorkflowInstructionDocName", resourceCulture); }
        }

        public static string Mandatory {
            get { return ResourceManager.GetString("Mandatory", resourceCulture); }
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

        public static string MeterCalibrationKit {
            get { return ResourceManager.GetString("MeterCalibrationKit", resourceCulture); }
        }

        public static string Module {
            get { return ResourceManager.GetString("Module", resourceCulture); }
        }

        public static string ModuleSelection {
            get { return ResourceManager.GetString("ModuleSelection", resourceCulture); }
        }

        public static string ModuleSnr {
            get { return ResourceManager.GetString("ModuleSnr", resourceCulture); }
        }

        public static string Modules {
            get { return ResourceManager.GetString("Modules", resourceCulture); }
        }

        public static string MostRecentFirmwareVersionIsInstalled {
            get { return ResourceManager.GetString("MostRecentFirmwareVersionIsInstalled", resourceCulture); }
        }

        public static string NA {
            get { return ResourceManager.GetString("NA", resourceCulture); }
        }

        public static string No {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        public static string NominalValue {
            get { return ResourceManager.GetString("NominalValue", resourceCulture); }
        }

        public static string NotPossibleToStoreTheValue {
            get { return ResourceManager.GetString("NotPossibleToStoreTheValue", resourceCulture); }
        }

        public static string Ntc30k {
            get { return ResourceManager.GetString("Ntc30k", resourceCulture); }
        }

        public static string OdoSensorCheck {
            get { return ResourceManager.GetString("OdoSensorCheck", resourceCulture); }
        }

        public static string Off {
            get { return ResourceManager.GetString("Off", resourceCulture); }
        }

        public static string On {
            get { return ResourceManager.GetString("On", resourceCulture); }
        }

        public static string Optional {
            get { return ResourceManager.GetString("Optional", resourceCulture); }
        }

        public static string Performed {
            get { return ResourceManager.GetString("Performed", resourceCulture); }
        }

        public static string PhElectrodeCheck {
            get { return ResourceManager.GetString("PhElectrodeCheck", resourceCulture); }
        }

        public static string PhMv {
            get { return ResourceManager.GetString("PhMv", resourceCulture); }
        }

        public static string PleaseCheckTheSwVersion {
            get { return ResourceManager.GetString("PleaseCheckTheSwVersion", resourceCulture); }
        }

        public static string PowerSupplyCheck {
            get { return ResourceManager.GetString("PowerSupplyCheck", resourceCulture); }
        }

        public static string PowerUpSequenceCorrect {
            get { return ResourceManager.GetString("PowerUpSequenceCorrect", resourceCulture); }
        }

        public static string PressureSensor {
            get { return ResourceManager.GetString("PressureSensor", resourceCulture); }
        }

        public static string PressureSensorTest {
            get { return ResourceManager.GetString("PressureSensorTest", resourceCulture); }
        }

        public static string PressureValue {
            get { return ResourceManager.GetString("PressureValue", resourceCulture); }
        }

        public static string PropertyName {
            get { return ResourceManager.GetString("PropertyName", resourceCulture); }
        }

        public static string Pt1000 {
            get { return ResourceManager.GetString("Pt1000", resourceCulture); }
        }

        public static string ReportCreation {
            get { return ResourceManager.GetString("ReportCreation", resourceCulture); }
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

        public static string SNR {
            get { return ResourceManager.GetString("SNR", resourceCulture); }
        }

        public static string SbCondAdjustmentTitle {
            get { return ResourceManager.GetString("SbCondAdjustmentTitle", resourceCulture); }
        }

        public static string SbCondCalibrationTitle {
            get { return ResourceManager.GetString("SbCondCalibrationTitle", resourceCulture); }
        }

        public static string SbCondTestTitle {
            get { return ResourceManager.GetString("SbCondTestTitle", resourceCulture); }
        }

        public static string SbPhRedoxAdjustmentTitle {
            get { return ResourceManager.GetString("SbPhRedoxAdjustmentTitle", resourceCulture); }
        }

        public static string SbPhRedoxCalibrationTitle {
            get { return ResourceManager.GetString("SbPhRedoxCalibrationTitle", resourceCulture); }
        }

        public static string SbPhRedoxTestTitle {
            get { return ResourceManager.GetString("SbPhRedoxTestTitle", resourceCulture); }
        }

        public static string ScrewsCheck {
            get { return ResourceManager.GetString("ScrewsCheck", resourceCulture); }
        }

        public static string SeeTheUpdateStatusOnTheDeviceDisplay {
            get { return ResourceManager.GetString("SeeTheUpdateStatusOnTheDeviceDisplay", resourceCulture); }
        }

        public static string SelectAllModulesInstruction {
            get { return ResourceManager.GetString("SelectAllModulesInstruction", resourceCulture); }
        }

        public static string Sensor {
            get { return ResourceManager.GetString("Sensor", resourceCulture); }
        }

        public static string SensorInputs {
            get { return ResourceManager.GetString("SensorInputs", resourceCulture); }
        }

        public static string ServiceData {
            get { return ResourceManager.GetString("ServiceData", resourceCulture); }
        }

        public static string ServiceToolFileMissing {
            get { return ResourceManager.GetString("ServiceToolFileMissing", resourceCulture); }
        }

        public static string ServiceToolFileMissingInstruction {
            get { return ResourceManager.GetString("ServiceToolFileMissingInstruction", resourceCulture); }
        }

        public static string SevenConductivityIsfetKit {
            get { return ResourceManager.GetString("SevenConductivityIsfetKit", resourceCulture); }
        }

        public static string StirrerTest {
            get { return ResourceManager.GetString("StirrerTest", resourceCulture); }
        }

        public static string StirrerTestIsSuccessful {
            get { return ResourceManager.GetString("StirrerTestIsSuccessful", resourceCulture); }
        }

        public static string StoreResultOnDeviceInstruction {
            get { return ResourceManager.GetString("StoreResultOnDeviceInstruction", resourceCulture); }
        }

        public static string StoreResultsOnOffTitle {
            get { return ResourceManager.GetString("StoreResultsOnOffTitle", resourceCulture); }
        }

        public static string TemperatureInput {
            get { return ResourceManager.GetString("TemperatureInput", resourceCulture); }
        }

        public static string TerminalCheck {
            get { return ResourceManager.GetString("TerminalCheck", resourceCulture); }
        }

        public static string TestIsRunningWaitingForTheResult {
            get { return ResourceManager.GetString("TestIsRunningWaitingForTheResult", resourceCulture); }
        }

        public static string TheExpiryDateMustBeInTheFuture {
            get { return ResourceManager.GetString("TheExpiryDateMustBeInTheFuture", resourceCulture); }
        }

        public static string TheFollowingToolFilesAreMissing {
            get { return ResourceManager.GetString("TheFollowingToolFilesAreMissing", resourceCulture); }
        }

        public static string Type {
            get { return ResourceManager.GetString("Type", resourceCulture); }
        }

        public static string USP645 {
            get { return ResourceManager.GetString("USP645", resourceCulture); }
        }

        public static string UpdateFinished {
            get { return ResourceManager.GetString("UpdateFinished", resourceCulture); }
        }

        public static string UsbTest {
            get { return ResourceManager.GetString("UsbTest", resourceCulture); }
        }

        public static string ValueStoredToTheDevice {
            get { return ResourceManager.GetString("ValueStoredToTheDevice", resourceCulture); }
        }

        public static string VerificationAndFunctionalChecks {
            get { return ResourceManager.GetString("VerificationAndFunctionalChecks", resourceCulture); }
        }

        public static string VisualChecks {
            get { return ResourceManager.GetString("VisualChecks", resourceCulture); }
        }

        public static string VisualInspectionAndCleaningChapterTitle {
            get { return ResourceManager.GetString("VisualInspectionAndCleaningChapterTitle", resourceCulture); }
        }

        public static string WorkflowsGroupTitle {
            get { return ResourceManager.GetString("WorkflowsGroupTitle", resourceCulture); }
        }

        public static string Yes {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }

        public static string oDoSensorCapExpiryDate {
            get { return ResourceManager.GetString("oDoSensorCapExpiryDate", resourceCulture); }
        }

        public static string pHmVInput {
            get { return ResourceManager.GetString("pHmVInput", resourceCulture); }
        }

        public static string pHmVInputHighImpedanceTest {
            get { return ResourceManager.GetString("pHmVInputHighImpedanceTest", resourceCulture); }
        }
    }
}
