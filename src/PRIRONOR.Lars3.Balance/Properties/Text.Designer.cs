namespace PRIRONOR.Lars3.Balance.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Balance.Properties.Text", typeof(Text).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AbaCertificate {
            get { return ResourceManager.GetString("AbaCertificate", resourceCulture); }
        }

        public static string AbsoluteCertificate {
            get { return ResourceManager.GetString("AbsoluteCertificate", resourceCulture); }
        }

        public static string Active {
            get { return ResourceManager.GetString("Active", resourceCulture); }
        }

        public static string ActualBalanceTypeNotFoundInMasterFile {
            get { return ResourceManager.GetString("ActualBalanceTypeNotFoundInMasterFile", resourceCulture); }
        }

        public static string AdditionalExternalRepeatabilityTestTitle {
            get { return ResourceManager.GetString("AdditionalExternalRepeatabilityTestTitle", resourceCulture); }
        }

        public static string AdjustmentNotAvailable {
            get { return ResourceManager.GetString("AdjustmentNotAvailable", resourceCulture); }
        }

        public static string AdjustmentProceeding {
            get { return ResourceManager.GetString("AdjustmentProceeding", resourceCulture); }
        }

        public static string AdjustmentResultCancel {
            get { return ResourceManager.GetString("AdjustmentResultCancel", resourceCulture); }
        }

        public static string AdjustmentResultFailed {
            get { return ResourceManager.GetString("AdjustmentResultFailed", resourceCulture); }
        }

        public static string AdjustmentResultFailedMakeSureLeveled {
            get { return ResourceManager.GetString("AdjustmentResultFailedMakeSureLeveled", resourceCulture); }
        }

        public static string AdjustmentResultPassed {
            get { return ResourceManager.GetString("AdjustmentResultPassed", resourceCulture); }
        }

        public static string AdjustmentResultTimeout {
            get { return ResourceManager.GetString("AdjustmentResultTimeout", resourceCulture); }
        }

        public static string Adjustments {
            get { return ResourceManager.GetString("Adjustments", resourceCulture); }
        }

        public static string AdjustmentsMenuGroup {
            get { return ResourceManager.GetString("AdjustmentsMenuGroup", resourceCulture); }
        }

        public static string AfterCellDataDownload {
            get { return ResourceManager.GetString("AfterCellDataDownload", resourceCulture); }
        }

        public static string AntiStaticKit {
            get { return ResourceManager.GetString("AntiStaticKit", resourceCulture); }
        }

        public static string AreYouSureResetPasswords {
            get { return ResourceManager.GetString("AreYouSureResetPasswords", resourceCulture); }
        }

        public static string ArgumentExceptionCannotBeEmpty {
            get { return ResourceManager.GetString("ArgumentExceptionCannotBeEmpty", resourceCulture); }
        }

        public static string ArgumentExceptionDateMustBeInFuture {
            get { return ResourceManager.GetString("ArgumentExceptionDateMustBeInFuture", resourceCulture); }
        }

        public static string ArgumentExceptionDateTooFarInTheFuture {
            get { return ResourceManager.GetString("ArgumentExceptionDateTooFarInTheFuture", resourceCulture); }
        }

        public static string ArgumentExceptionEmptyFieldNotAllowed {
            get { return ResourceManager.GetString("ArgumentExceptionEmptyFieldNotAllowed", resourceCulture); }
        }

        public static string ArgumentExceptionInputNotValid {
            get { return ResourceManager.GetString("ArgumentExceptionInputNotValid", resourceCulture); }
        }

        public static string ArgumentExceptionLastServiceDateTodayPlusMinusTenDays {
            get { return ResourceManager.GetString("ArgumentExceptionLastServiceDateTodayPlusMinusTenDays", resourceCulture); }
        }

        public static string ArgumentExceptionMaxCharacters {
            get { return ResourceManager.GetString("ArgumentExceptionMaxCharacters", resourceCulture); }
        }

        public static string ArgumentExceptionMaxDecimals {
            get { return ResourceManager.GetString("ArgumentExceptionMaxDecimals", resourceCulture); }
        }

        public static string ArgumentExceptionMinCharacters {
            get { return ResourceManager.GetString("ArgumentExceptionMinCharacters", resourceCulture); }
        }

        public static string ArgumentExceptionNextServiceDateNotBeforeLastServiceDate {
            get { return ResourceManager.GetString("ArgumentExceptionNextServiceDateNotBeforeLastServiceDate", resourceCulture); }
        }

        public static string ArgumentExceptionNotEmptyOrSpace {
            get { return ResourceManager.GetString("ArgumentExceptionNotEmptyOrSpace", resourceCulture); }
        }

        public static string ArgumentExceptionNotWithinExpectedRange {
            get { return ResourceManager.GetString("ArgumentExceptionNotWithinExpectedRange", resourceCulture); }
        }

        public static string ArgumentExceptionRequiresEmail {
            get { return ResourceManager.GetString("ArgumentExceptionRequiresEmail", resourceCulture); }
        }

        public static string ArgumentExceptionToBig {
            get { return ResourceManager.GetString("ArgumentExceptionToBig", resourceCulture); }
        }

        public static string ArgumentExceptionToLong {
            get { return ResourceManager.GetString("ArgumentExceptionToLong", resourceCulture); }
        }

        public static string ArgumentExceptionToShort {
            get { return ResourceManager.GetString("ArgumentExceptionToShort", resourceCulture); }
        }

        public static string ArgumentExceptionToSmall {
            get { return ResourceManager.GetString("ArgumentExceptionToSmall", resourceCulture); }
        }

        public static string ArgumentExceptionWeightCannotBeNegative {
            get { return ResourceManager.GetString("ArgumentExceptionWeightCannotBeNegative", resourceCulture); }
        }

        public static string AsFound {
            get { return ResourceManager.GetString("AsFound", resourceCulture); }
        }

        public static string AsFoundTestMCWorkflowTitle {
            get { return ResourceManager.GetString("AsFoundTestMCWorkflowTitle", resourceCulture); }
        }

        public static string AsFoundTestWorkflowTitle {
            get { return ResourceManager.GetString("AsFoundTestWorkflowTitle", resourceCulture); }
        }

        public static string AsFoundWithoutQuotes {
            get { return ResourceManager.GetString("AsFoundWithoutQuotes", resourceCulture); }
        }

        public static string AsLeft {
            get { return ResourceManager.GetString("AsLeft", resourceCulture); }
        }

        public static string AsLeftTestMCWorkflowTitle {
            get { return ResourceManager.GetString("AsLeftTestMCWorkflowTitle", resourceCulture); }
        }

        public static string AsLeftTestWorkflowTitle {
            get { return ResourceManager.GetString("AsLeftTestWorkflowTitle", resourceCulture); }
        }

        public static string AsLeftTestsAfterAdjustments {
            get { return ResourceManager.GetString("AsLeftTestsAfterAdjustments", resourceCulture); }
        }

        public static string AsLeftWithoutQuotes {
            get { return ResourceManager.GetString("AsLeftWithoutQuotes", resourceCulture); }
        }

        public static string AutoZero {
            get { return ResourceManager.GetString("AutoZero", resourceCulture); }
        }

        public static string AwaitingModeSwitchInstruction {
            get { return ResourceManager.GetString("AwaitingModeSwitchInstruction", resourceCulture); }
        }

        public static string Back {
            get { return ResourceManager.GetString("Back", resourceCulture); }
        }

        public static string BalanceCapacityExceptionTareWeightPlusTestWeightCannotExceedCapacity {
            get { return ResourceManager.GetString("BalanceCapacityExceptionTareWeightPlusTestWeightCannotExceedCapacity", resourceCulture); }
        }

        public static string BalanceCapacityExceptionToleranceCannotExceedCapacity {
            get { return ResourceManager.GetString("BalanceCapacityExceptionToleranceCannotExceedCapacity", resourceCulture); }
        }

        public static string BalanceCapacityExceptionWeightCannotExceedCapacity {
            get { return ResourceManager.GetString("BalanceCapacityExceptionWeightCannotExceedCapacity", resourceCulture); }
        }

        public static string BalanceIsReadyForCalibration {
            get { return ResourceManager.GetString("BalanceIsReadyForCalibration", resourceCulture); }
        }

        public static string BalanceMode {
            get { return ResourceManager.GetString("BalanceMode", resourceCulture); }
        }

        public static string Bothfieldsemptyorbothfieldsfilled {
            get { return ResourceManager.GetString("Bothfieldsemptyorbothfieldsfilled", resourceCulture); }
        }

        public static string BrowseToFolderAndSelectTheFile {
            get { return ResourceManager.GetString("BrowseToFolderAndSelectTheFile", resourceCulture); }
        }

        public static string BuiltInWeightNotSupported {
            get { return ResourceManager.GetString("BuiltInWeightNotSupported", resourceCulture); }
        }

        public static string Busy {
            get { return ResourceManager.GetString("Busy", resourceCulture); }
        }

        public static string Calibration {
            get { return ResourceManager.GetString("Calibration", resourceCulture); }
        }

        public static string CalibrationAdjustmentLoadError {
            get { return ResourceManager.GetString("CalibrationAdjustmentLoadError", resourceCulture); }
        }

        public static string CalibrationDataLoaded {
            get { return ResourceManager.GetString("CalibrationDataLoaded", resourceCulture); }
        }

        public static string CalibrationDataReadyToLoadOnTheBalance {
            get { return ResourceManager.GetString("CalibrationDataReadyToLoadOnTheBalance", resourceCulture); }
        }

        public static string CalibrationDate {
            get { return ResourceManager.GetString("CalibrationDate", resourceCulture); }
        }

        public static string CalibratonWillBeDeleted {
            get { return ResourceManager.GetString("CalibratonWillBeDeleted", resourceCulture); }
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

        public static string CancelTheWorkflow {
            get { return ResourceManager.GetString("CancelTheWorkflow", resourceCulture); }
        }

        public static string Canceled {
            get { return ResourceManager.GetString("Canceled", resourceCulture); }
        }

        public static string CannotBeEmptyOrZero {
            get { return ResourceManager.GetString("CannotBeEmptyOrZero", resourceCulture); }
        }

        public static string Center {
            get { return ResourceManager.GetString("Center", resourceCulture); }
        }

        public static string CentigradeSymbol {
            get { return ResourceManager.GetString("CentigradeSymbol", resourceCulture); }
        }

        public static string CertificateId {
            get { return ResourceManager.GetString("CertificateId", resourceCulture); }
        }

        public static string CertificateIdAlreadyExists {
            get { return ResourceManager.GetString("CertificateIdAlreadyExists", resourceCulture); }
        }

        public static string CertificateType {
            get { return ResourceManager.GetString("CertificateType", resourceCulture); }
        }

        public static string Certificatereference {
            get { return ResourceManager.GetString("Certificatereference", resourceCulture); }
        }

        public static string ChangeHistoryTitle {
            get { return ResourceManager.GetString("ChangeHistoryTitle", resourceCulture); }
        }

        public static string Check {
            get { return ResourceManager.GetString("Check", resourceCulture); }
        }

        public static string CheckIfTheArmCanMove {
            get { return ResourceManager.GetString("CheckIfTheArmCanMove", resourceCulture); }
        }

        public static string CheckIfTheMovement {
            get { return ResourceManager.GetString("CheckIfTheMovement", resourceCulture); }
        }

        public static string ChecklistResultDone {
            get { return ResourceManager.GetString("ChecklistResultDone", resourceCulture); }
        }

        public static string ChecklistResultFail {
            get { return ResourceManager.GetString("ChecklistResultFail", resourceCulture); }
        }

        public static string ChecklistResultNeedAttention {
            get { return ResourceManager.GetString("ChecklistResultNeedAttention", resourceCulture); }
        }

        public static string ChecklistResultPass {
            get { return ResourceManager.GetString("ChecklistResultPass", resourceCulture); }
        }

        public static string ChooseWhichInformation {
            get { return ResourceManager.GetString("ChooseWhichInformation", resourceCulture); }
        }

        public static string Cleaning {
            get { return ResourceManager.GetString("Cleaning", resourceCulture); }
        }

        public static string CleaningAndInspectionWorkflowTitle {
            get { return ResourceManager.GetString("CleaningAndInspectionWorkflowTitle", resourceCulture); }
        }

        public static string CleaningInstruction {
            get { return ResourceManager.GetString("CleaningInstruction", resourceCulture); }
        }

        public static string CleaningStartInstruction {
            get { return ResourceManager.GetString("CleaningStartInstruction", resourceCulture); }
        }

        public static string CleaningTitle {
            get { return ResourceManager.GetString("CleaningTitle", resourceCulture); }
        }

        public static string ClearCounterInstruction {
            get { return ResourceManager.GetString("ClearCounterInstruction", resourceCulture); }
        }

        public static string ClearCounterTitle {
            get { return ResourceManager.GetString("ClearCounterTitle", resourceCulture); }
        }

        public static string ClickFinishInstruction {
            get { return ResourceManager.GetString("ClickFinishInstruction", resourceCulture); }
        }

        public static string ClickFinishToCloseTheActivity {
            get { return ResourceManager.GetString("ClickFinishToCloseTheActivity", resourceCulture); }
        }

        public static string ClickFinishToCloseTheAdjustment {
            get { return ResourceManager.GetString("ClickFinishToCloseTheAdjustment", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ClickNextToCompleteTheCalibrationData {
            get { return ResourceManager.GetString("ClickNextToCompleteTheCalibrationData", resourceCulture); }
        }

        public static string ClickNextToLoadTheCalibrationDataOnTheBalance {
            get { return ResourceManager.GetString("ClickNextToLoadTheCalibrationDataOnTheBalance", resourceCulture); }
        }

        public static string ClickNextToLoadTheData {
            get { return ResourceManager.GetString("ClickNextToLoadTheData", resourceCulture); }
        }

        public static string ClickNextToLoadTheFile {
            get { return ResourceManager.GetString("ClickNextToLoadTheFile", resourceCulture); }
        }

        public static string ClickNextToTakeWeightInstruction {
            get { return ResourceManager.GetString("ClickNextToTakeWeightInstruction", resourceCulture); }
        }

        public static string ClickStartInstruction {
            get { return ResourceManager.GetString("ClickStartInstruction", resourceCulture); }
        }

        public static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        public static string ClusterCodeMismatchInstruction {
            get { return ResourceManager.GetString("ClusterCodeMismatchInstruction", resourceCulture); }
        }

        public static string Code {
            get { return ResourceManager.GetString("Code", resourceCulture); }
        }

        public static string Comments {
            get { return ResourceManager.GetString("Comments", resourceCulture); }
        }

        public static string CompleteCalibrationDataEnterTheMinWeighDataFromCalibrationCertificate {
            get { return ResourceManager.GetString("CompleteCalibrationDataEnterTheMinWeighDataFromCalibrationCertificate", resourceCulture); }
        }

        public static string ConfirmAdjSettingsInstructionPlace {
            get { return ResourceManager.GetString("ConfirmAdjSettingsInstructionPlace", resourceCulture); }
        }

        public static string ConfirmTestSettingsInstruction {
            get { return ResourceManager.GetString("ConfirmTestSettingsInstruction", resourceCulture); }
        }

        public static string ConfirmWithNextInstruction {
            get { return ResourceManager.GetString("ConfirmWithNextInstruction", resourceCulture); }
        }

        public static string ConnectionLostPlease {
            get { return ResourceManager.GetString("ConnectionLostPlease", resourceCulture); }
        }

        public static string ConventionalWeight {
            get { return ResourceManager.GetString("ConventionalWeight", resourceCulture); }
        }

        public static string CountersClearedInstruction {
            get { return ResourceManager.GetString("CountersClearedInstruction", resourceCulture); }
        }

        public static string Customer {
            get { return ResourceManager.GetString("Customer", resourceCulture); }
        }

        public static string DataDownloadFailedIntruction {
            get { return ResourceManager.GetString("DataDownloadFailedIntruction", resourceCulture); }
        }

        public static string DataMenuGroup {
            get { return ResourceManager.GetString("DataMenuGroup", resourceCulture); }
        }

        public static string DataSuccesfullyLoaded {
            get { return ResourceManager.GetString("DataSuccesfullyLoaded", resourceCulture); }
        }

        public static string DateCannotExceed2099 {
            get { return ResourceManager.GetString("DateCannotExceed2099", resourceCulture); }
        }

        public static string DateInThePastNotAllowed {
            get { return ResourceManager.GetString("DateInThePastNotAllowed", resourceCulture); }
        }

        public static string DateMustNotExceed {
            get { return ResourceManager.GetString("DateMustNotExceed", resourceCulture); }
        }

        public static string DefineWeighingSetting {
            get { return ResourceManager.GetString("DefineWeighingSetting", resourceCulture); }
        }

        public static string Delete {
            get { return ResourceManager.GetString("Delete", resourceCulture); }
        }

        public static string DeleteCalibration {
            get { return ResourceManager.GetString("DeleteCalibration", resourceCulture); }
        }

        public static string Detail {
            get { return ResourceManager.GetString("Detail", resourceCulture); }
        }

        public static string Deviation {
            get { return ResourceManager.GetString("Deviation", resourceCulture); }
        }

        public static string DeviationAba {
            get { return ResourceManager.GetString("DeviationAba", resourceCulture); }
        }

        public static string DeviationAbsolute {
            get { return ResourceManager.GetString("DeviationAbsolute", resourceCulture); }
        }

        public static string DeviceInformation {
            get { return ResourceManager.GetString("DeviceInformation", resourceCulture); }
        }

        public static string DeviceNotListedInDsm {
            get { return ResourceManager.GetString("DeviceNotListedInDsm", resourceCulture); }
        }

        public static string DeviceTemperatureTitle {
            get { return ResourceManager.GetString("DeviceTemperatureTitle", resourceCulture); }
        }

        public static string Difference {
            get { return ResourceManager.GetString("Difference", resourceCulture); }
        }

        public static string DigitalFilter {
            get { return ResourceManager.GetString("DigitalFilter", resourceCulture); }
        }

        public static string DigitalVoltMeter {
            get { return ResourceManager.GetString("DigitalVoltMeter", resourceCulture); }
        }

        public static string DirectConnect {
            get { return ResourceManager.GetString("DirectConnect", resourceCulture); }
        }

        public static string DisplayTitle {
            get { return ResourceManager.GetString("DisplayTitle", resourceCulture); }
        }

        public static string DoorTestInstruction {
            get { return ResourceManager.GetString("DoorTestInstruction", resourceCulture); }
        }

        public static string DoorTestTitle {
            get { return ResourceManager.GetString("DoorTestTitle", resourceCulture); }
        }

        public static string Download {
            get { return ResourceManager.GetString("Download", resourceCulture); }
        }

        public static string DownloadCompletedInstruction {
            get { return ResourceManager.GetString("DownloadCompletedInstruction", resourceCulture); }
        }

        public static string DownloadFailedInstruction {
            get { return ResourceManager.GetString("DownloadFailedInstruction", resourceCulture); }
        }

        public static string DownloadFinishedInstruction {
            get { return ResourceManager.GetString("DownloadFinishedInstruction", resourceCulture); }
        }

        public static string DownloadingDataInstruction {
            get { return ResourceManager.GetString("DownloadingDataInstruction", resourceCulture); }
        }

        public static string DraftShield {
            get { return ResourceManager.GetString("DraftShield", resourceCulture); }
        }

        public static string Eccentricity {
            get { return ResourceManager.GetString("Eccentricity", resourceCulture); }
        }

        public static string EccentricityAdjustmentTitle {
            get { return ResourceManager.GetString("EccentricityAdjustmentTitle", resourceCulture); }
        }

        public static string EccentricityDeviation {
            get { return ResourceManager.GetString("EccentricityDeviation", resourceCulture); }
        }

        public static string EmptyWeighingPanInstruction {
            get { return ResourceManager.GetString("EmptyWeighingPanInstruction", resourceCulture); }
        }

        public static string EmptyWeighingPanInstructionWindowMc {
            get { return ResourceManager.GetString("EmptyWeighingPanInstructionWindowMc", resourceCulture); }
        }

        public static string EnterDataFromCalibrationCertificate {
            get { return ResourceManager.GetString("EnterDataFromCalibrationCertificate", resourceCulture); }
        }

        public static string EnterMinWeghDataAndClickNext {
            get { return ResourceManager.GetString("EnterMinWeghDataAndClickNext", resourceCulture); }
        }

        public static string Environment {
            get { return ResourceManager.GetString("Environment", resourceCulture); }
        }

        public static string EnvironmentMode {
            get { return ResourceManager.GetString("EnvironmentMode", resourceCulture); }
        }

        public static string EnvironmentalConditions {
            get { return ResourceManager.GetString("EnvironmentalConditions", resourceCulture); }
        }

        public static string ExpansionFactor {
            get { return ResourceManager.GetString("ExpansionFactor", resourceCulture); }
        }

        public static string ExportingReportInstruction {
            get { return ResourceManager.GetString("ExportingReportInstruction", resourceCulture); }
        }

        public static string ExternalEccentricityTestTitle {
            get { return ResourceManager.GetString("ExternalEccentricityTestTitle", resourceCulture); }
        }

        public static string ExternalRepeatabilityTestTitle {
            get { return ResourceManager.GetString("ExternalRepeatabilityTestTitle", resourceCulture); }
        }

        public static string ExternalSensitivityTestTitle {
            get { return ResourceManager.GetString("ExternalSensitivityTestTitle", resourceCulture); }
        }

        public static string ExternalServiceSensitivityAdjustment {
            get { return ResourceManager.GetString("ExternalServiceSensitivityAdjustment", resourceCulture); }
        }

        public static string ExternalUserSensitivityAdjustmentTitle {
            get { return ResourceManager.GetString("ExternalUserSensitivityAdjustmentTitle", resourceCulture); }
        }

        public static string FactoryLanguageInstruction {
            get { return ResourceManager.GetString("FactoryLanguageInstruction", resourceCulture); }
        }

        public static string FactoryLanguageTitle {
            get { return ResourceManager.GetString("FactoryLanguageTitle", resourceCulture); }
        }

        public static string False {
            get { return ResourceManager.GetString("False", resourceCulture); }
        }

        public static string FileDownloadTitle {
            get { return ResourceManager.GetString("FileDownloadTitle", resourceCulture); }
        }

        public static string FileIsLoaded {
            get { return ResourceManager.GetString("FileIsLoaded", resourceCulture); }
        }

        public static string FillEnvironmentSaveSuspendContinue {
            get { return ResourceManager.GetString("FillEnvironmentSaveSuspendContinue", resourceCulture); }
        }

        public static string FinalStepsInstruction {
            get { return ResourceManager.GetString("FinalStepsInstruction", resourceCulture); }
        }

        public static string FinalStepsModeSwitchingInstruction {
            get { return ResourceManager.GetString("FinalStepsModeSwitchingInstruction", resourceCulture); }
        }

        public static string FinalStepsStartInstruction {
            get { return ResourceManager.GetString("FinalStepsStartInstruction", resourceCulture); }
        }

        public static string FinalStepsTitle {
            get { return ResourceManager.GetString("FinalStepsTitle", resourceCulture); }
        }

        public static string Finish {
            get { return ResourceManager.GetString("Finish", resourceCulture); }
        }

        public static string FinishAdjustmentInstruction {
            get { return ResourceManager.GetString("FinishAdjustmentInstruction", resourceCulture); }
        }

        public static string FinishInstruction {
            get { return ResourceManager.GetString("FinishInstruction", resourceCulture); }
        }

        public static string FinishTestInstruction {
            get { return ResourceManager.GetString("FinishTestInstruction", resourceCulture); }
        }

        public static string FirmwareHistoryTitle {
            get { return ResourceManager.GetString("FirmwareHistoryTitle", resourceCulture); }
        }

        public static string FirmwareUpdateFailedInstruction {
            get { return ResourceManager.GetString("FirmwareUpdateFailedInstruction", resourceCulture); }
        }

        public static string FirmwareUpdateFinishedInstruction {
            get { return ResourceManager.GetString("FirmwareUpdateFinishedInstruction", resourceCulture); }
        }

        public static string FirmwareUpdateRunningInstruction {
            get { return ResourceManager.GetString("FirmwareUpdateRunningInstruction", resourceCulture); }
        }

        public static string FirmwareUpdateTitle {
            get { return ResourceManager.GetString("FirmwareUpdateTitle", resourceCulture); }
        }

        public static string FlickIgnore {
            get { return ResourceManager.GetString("FlickIgnore", resourceCulture); }
        }

        public static string FromValue {
            get { return ResourceManager.GetString("FromValue", resourceCulture); }
        }

        public static string Front {
            get { return ResourceManager.GetString("Front", resourceCulture); }
        }

        public static string FumeHood {
            get { return ResourceManager.GetString("FumeHood", resourceCulture); }
        }

        public static string FumeHoodFan {
            get { return ResourceManager.GetString("FumeHoodFan", resourceCulture); }
        }

        public static string FunctionCheckTitle {
            get { return ResourceManager.GetString("FunctionCheckTitle", resourceCulture); }
        }

        public static string FunctionalCheckInstruction {
            get { return ResourceManager.GetString("FunctionalCheckInstruction", resourceCulture); }
        }

        public static string G {
            get { return ResourceManager.GetString("G", resourceCulture); }
        }

        public static string GenerateReport {
            get { return ResourceManager.GetString("GenerateReport", resourceCulture); }
        }

        public static string HeightStopAdjustmentTitle {
            get { return ResourceManager.GetString("HeightStopAdjustmentTitle", resourceCulture); }
        }

        public static string HeightStopReadingPositionsInstruction {
            get { return ResourceManager.GetString("HeightStopReadingPositionsInstruction", resourceCulture); }
        }

        public static string HeightStopReadyInstruction {
            get { return ResourceManager.GetString("HeightStopReadyInstruction", resourceCulture); }
        }

        public static string HistoryMenuGroup {
            get { return ResourceManager.GetString("HistoryMenuGroup", resourceCulture); }
        }

        public static string HomeTitle {
            get { return ResourceManager.GetString("HomeTitle", resourceCulture); }
        }

        public static string HooverActivityTitle {
            get { return ResourceManager.GetString("HooverActivityTitle", resourceCulture); }
        }

        public static string HooverMessageCycleStarted {
            get { return ResourceManager.GetString("HooverMessageCycleStarted", resourceCulture); }
        }

        public static string HooverMessageExternalWeightsDown {
            get { return ResourceManager.GetString("HooverMessageExternalWeightsDown", resourceCulture); }
        }

        public static string HooverMessageExternalWeightsUp {
            get { return ResourceManager.GetString("HooverMessageExternalWeightsUp", resourceCulture); }
        }

        public static string HooverMessageFinished {
            get { return ResourceManager.GetString("HooverMessageFinished", resourceCulture); }
        }

        public static string HooverMessageFinishing {
            get { return ResourceManager.GetString("HooverMessageFinishing", resourceCulture); }
        }

        public static string HooverMessageInternalFirstWeightDown {
            get { return ResourceManager.GetString("HooverMessageInternalFirstWeightDown", resourceCulture); }
        }

        public static string HooverMessageInternalSecondWeightDown {
            get { return ResourceManager.GetString("HooverMessageInternalSecondWeightDown", resourceCulture); }
        }

        public static string HooverMessageReadEaromFinish {
            get { return ResourceManager.GetString("HooverMessageReadEaromFinish", resourceCulture); }
        }

        public static string HooverMessageReadEaromStart {
            get { return ResourceManager.GetString("HooverMessageReadEaromStart", resourceCulture); }
        }

        public static string HooverMessageStarted {
            get { return ResourceManager.GetString("HooverMessageStarted", resourceCulture); }
        }

        public static string HooverMessageStarting {
            get { return ResourceManager.GetString("HooverMessageStarting", resourceCulture); }
        }

        public static string HooverMessageStopped {
            get { return ResourceManager.GetString("HooverMessageStopped", resourceCulture); }
        }

        public static string HooverMessageStopping {
            get { return ResourceManager.GetString("HooverMessageStopping", resourceCulture); }
        }

        public static string HooverMessageWarningRecoverFail {
            get { return ResourceManager.GetString("HooverMessageWarningRecoverFail", resourceCulture); }
        }

        public static string HooverMessageWarningRecoverSuccess {
            get { return ResourceManager.GetString("HooverMessageWarningRecoverSuccess", resourceCulture); }
        }

        public static string IdDoesNotMatchForDownloadData {
            get { return ResourceManager.GetString("IdDoesNotMatchForDownloadData", resourceCulture); }
        }

        public static string InOneYear {
            get { return ResourceManager.GetString("InOneYear", resourceCulture); }
        }

        public static string InSixMonths {
            get { return ResourceManager.GetString("InSixMonths", resourceCulture); }
        }

        public static string InThreeMonths {
            get { return ResourceManager.GetString("InThreeMonths", resourceCulture); }
        }

        public static string InUnit {
            get { return ResourceManager.GetString("InUnit", resourceCulture); }
        }

        public static string Inactive {
            get { return ResourceManager.GetString("Inactive", resourceCulture); }
        }

        public static string InputLengthMustBeGreater {
            get { return ResourceManager.GetString("InputLengthMustBeGreater", resourceCulture); }
        }

        public static string InputLengthMustBeSmaller {
            get { return ResourceManager.GetString("InputLengthMustBeSmaller", resourceCulture); }
        }

        public static string InputMinWeighData {
            get { return ResourceManager.GetString("InputMinWeighData", resourceCulture); }
        }

        public static string InputValueMustBeGreater {
            get { return ResourceManager.GetString("InputValueMustBeGreater", resourceCulture); }
        }

        public static string InputValueMustBeSmallerOrEqual {
            get { return ResourceManager.GetString("InputValueMustBeSmallerOrEqual", resourceCulture); }
        }

        public static string InspectionInstruction {
            get { return ResourceManager.GetString("InspectionInstruction", resourceCulture); }
        }

        public static string InspectionTitle {
            get { return ResourceManager.GetString("InspectionTitle", resourceCulture); }
        }

        public static string InstrumentBusyError {
            get { return ResourceManager.GetString("InstrumentBusyError", resourceCulture); }
        }

        public static string InstrumentBusyInstruction {
            get { return ResourceManager.GetString("InstrumentBusyInstruction", resourceCulture); }
        }

        public static string InstrumentConfigurationReportTitle {
            get { return ResourceManager.GetString("InstrumentConfigurationReportTitle", resourceCulture); }
        }

        public static string InstrumentSettingsTitle {
            get { return ResourceManager.GetString("InstrumentSettingsTitle", resourceCulture); }
        }

        public static string InternalAdjustmentRunning {
            get { return ResourceManager.GetString("InternalAdjustmentRunning", resourceCulture); }
        }

        public static string InternalRepeatabilityTestTitle {
            get { return ResourceManager.GetString("InternalRepeatabilityTestTitle", resourceCulture); }
        }

        public static string InternalServiceSensitivityAdjustmentTitle {
            get { return ResourceManager.GetString("InternalServiceSensitivityAdjustmentTitle", resourceCulture); }
        }

        public static string InternalUserSensitivityAdjustmentTitle {
            get { return ResourceManager.GetString("InternalUserSensitivityAdjustmentTitle", resourceCulture); }
        }

        public static string InternalWeightTestAwaitFallbackStart {
            get { return ResourceManager.GetString("InternalWeightTestAwaitFallbackStart", resourceCulture); }
        }

        public static string InternalWeightTestInstruction {
            get { return ResourceManager.GetString("InternalWeightTestInstruction", resourceCulture); }
        }

        public static string InternalWeightTestTitle {
            get { return ResourceManager.GetString("InternalWeightTestTitle", resourceCulture); }
        }

        public static string InvalidBalanceUnitSettingError {
            get { return ResourceManager.GetString("InvalidBalanceUnitSettingError", resourceCulture); }
        }

        public static string InvalidBalanceUnitSettingInstruction {
            get { return ResourceManager.GetString("InvalidBalanceUnitSettingInstruction", resourceCulture); }
        }

        public static string InvalidBalanceUnitSettingInstructionWithUnit {
            get { return ResourceManager.GetString("InvalidBalanceUnitSettingInstructionWithUnit", resourceCulture); }
        }

        public static string InvalidDate {
            get { return ResourceManager.GetString("InvalidDate", resourceCulture); }
        }

        public static string InvalidSerialNumber {
            get { return ResourceManager.GetString("InvalidSerialNumber", resourceCulture); }
        }

        public static string KfSpecificTestsManualTitle {
            get { return ResourceManager.GetString("KfSpecificTestsManualTitle", resourceCulture); }
        }

        public static string LeastSquareLinearizationTitle {
            get { return ResourceManager.GetString("LeastSquareLinearizationTitle", resourceCulture); }
        }

        public static string Left {
            get { return ResourceManager.GetString("Left", resourceCulture); }
        }

        public static string Leftfront {
            get { return ResourceManager.GetString("Leftfront", resourceCulture); }
        }

        public static string Leftrear {
            get { return ResourceManager.GetString("Leftrear", resourceCulture); }
        }

        public static string LevelSensitivity {
            get { return ResourceManager.GetString("LevelSensitivity", resourceCulture); }
        }

        public static string LevelSensorAdjustmentInclineInstrumentInstruction {
            get { return ResourceManager.GetString("LevelSensorAdjustmentInclineInstrumentInstruction", resourceCulture); }
        }

        public static string LevelSensorAdjustmentInstrumentAdjustedInstruction {
            get { return ResourceManager.GetString("LevelSensorAdjustmentInstrumentAdjustedInstruction", resourceCulture); }
        }

        public static string LevelSensorAdjustmentLevelInstrumentInstruction {
            get { return ResourceManager.GetString("LevelSensorAdjustmentLevelInstrumentInstruction", resourceCulture); }
        }

        public static string LevelSensorAdjustmentTitle {
            get { return ResourceManager.GetString("LevelSensorAdjustmentTitle", resourceCulture); }
        }

        public static string Leveled {
            get { return ResourceManager.GetString("Leveled", resourceCulture); }
        }

        public static string LinearityAbsoluteTestTitle {
            get { return ResourceManager.GetString("LinearityAbsoluteTestTitle", resourceCulture); }
        }

        public static string LinearityAdjustmentTitle {
            get { return ResourceManager.GetString("LinearityAdjustmentTitle", resourceCulture); }
        }

        public static string LinearityDifferentialTestTitle {
            get { return ResourceManager.GetString("LinearityDifferentialTestTitle", resourceCulture); }
        }

        public static string Load {
            get { return ResourceManager.GetString("Load", resourceCulture); }
        }

        public static string LoadCellData {
            get { return ResourceManager.GetString("LoadCellData", resourceCulture); }
        }

        public static string LoadCellDataFailedInstruction {
            get { return ResourceManager.GetString("LoadCellDataFailedInstruction", resourceCulture); }
        }

        public static string LoadCellDataSucceededInstruction {
            get { return ResourceManager.GetString("LoadCellDataSucceededInstruction", resourceCulture); }
        }

        public static string LoadCellDataToBalanceInstruction {
            get { return ResourceManager.GetString("LoadCellDataToBalanceInstruction", resourceCulture); }
        }

        public static string LoadDataTitle {
            get { return ResourceManager.GetString("LoadDataTitle", resourceCulture); }
        }

        public static string LoadExternalWeightInstruction {
            get { return ResourceManager.GetString("LoadExternalWeightInstruction", resourceCulture); }
        }

        public static string LoadMinWeighData {
            get { return ResourceManager.GetString("LoadMinWeighData", resourceCulture); }
        }

        public static string LoadMinWeighDataNotSuported {
            get { return ResourceManager.GetString("LoadMinWeighDataNotSuported", resourceCulture); }
        }

        public static string LoadingInternalWeightInstruction {
            get { return ResourceManager.GetString("LoadingInternalWeightInstruction", resourceCulture); }
        }

        public static string MaintenanceMcWorkflowTitle {
            get { return ResourceManager.GetString("MaintenanceMcWorkflowTitle", resourceCulture); }
        }

        public static string MaintenanceWorkflowTitle {
            get { return ResourceManager.GetString("MaintenanceWorkflowTitle", resourceCulture); }
        }

        public static string MakeSureRangesAreCorrectInDsmDeviceConfig {
            get { return ResourceManager.GetString("MakeSureRangesAreCorrectInDsmDeviceConfig", resourceCulture); }
        }

        public static string MakeSureTheInstrumentIsReady {
            get { return ResourceManager.GetString("MakeSureTheInstrumentIsReady", resourceCulture); }
        }

        public static string ManageCalibrationTitle {
            get { return ResourceManager.GetString("ManageCalibrationTitle", resourceCulture); }
        }

        public static string ManufacturerSpecification {
            get { return ResourceManager.GetString("ManufacturerSpecification", resourceCulture); }
        }

        public static string Max {
            get { return ResourceManager.GetString("Max", resourceCulture); }
        }

        public static string MaxDecimalPlacesAllowed {
            get { return ResourceManager.GetString("MaxDecimalPlacesAllowed", resourceCulture); }
        }

        public static string Mean {
            get { return ResourceManager.GetString("Mean", resourceCulture); }
        }

        public static string MeasurementResults {
            get { return ResourceManager.GetString("MeasurementResults", resourceCulture); }
        }

        public static string Measurements {
            get { return ResourceManager.GetString("Measurements", resourceCulture); }
        }

        public static string MeasurementsSeries {
            get { return ResourceManager.GetString("MeasurementsSeries", resourceCulture); }
        }

        public static string Message {
            get { return ResourceManager.GetString("Message", resourceCulture); }
        }

        public static string MeterCalibrationKit {
            get { return ResourceManager.GetString("MeterCalibrationKit", resourceCulture); }
        }

        public static string MethodName {
            get { return ResourceManager.GetString("MethodName", resourceCulture); }
        }

        public static string Min {
            get { return ResourceManager.GetString("Min", resourceCulture); }
        }

        public static string MinTareDisplay {
            get { return ResourceManager.GetString("MinTareDisplay", resourceCulture); }
        }

        public static string MinWeighRangeProblem {
            get { return ResourceManager.GetString("MinWeighRangeProblem", resourceCulture); }
        }

        public static string Model {
            get { return ResourceManager.GetString("Model", resourceCulture); }
        }

        public static string MountServicePanClickNext {
            get { return ResourceManager.GetString("MountServicePanClickNext", resourceCulture); }
        }

        public static string NA {
            get { return ResourceManager.GetString("NA", resourceCulture); }
        }

        public static string NAbig {
            get { return ResourceManager.GetString("NAbig", resourceCulture); }
        }

        public static string Name {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        public static string NeededWeights {
            get { return ResourceManager.GetString("NeededWeights", resourceCulture); }
        }

        public static string Next {
            get { return ResourceManager.GetString("Next", resourceCulture); }
        }

        public static string NextBatteryChangeInstruction {
            get { return ResourceManager.GetString("NextBatteryChangeInstruction", resourceCulture); }
        }

        public static string NextBatteryChangeTitle {
            get { return ResourceManager.GetString("NextBatteryChangeTitle", resourceCulture); }
        }

        public static string NextServiceDate {
            get { return ResourceManager.GetString("NextServiceDate", resourceCulture); }
        }

        public static string No {
            get { return ResourceManager.GetString("No", resourceCulture); }
        }

        public static string NoComPortdetected {
            get { return ResourceManager.GetString("NoComPortdetected", resourceCulture); }
        }

        public static string NoCommunication {
            get { return ResourceManager.GetString("NoCommunication", resourceCulture); }
        }

        public static string NoConnectionToTheBalance {
            get { return ResourceManager.GetString("NoConnectionToTheBalance", resourceCulture); }
        }

        public static string NoFileFoundInstruction {
            get { return ResourceManager.GetString("NoFileFoundInstruction", resourceCulture); }
        }

        public static string NoLoad {
            get { return ResourceManager.GetString("NoLoad", resourceCulture); }
        }

        public static string NoTestSpecificationFound {
            get { return ResourceManager.GetString("NoTestSpecificationFound", resourceCulture); }
        }

        public static string NoValidWeightError {
            get { return ResourceManager.GetString("NoValidWeightError", resourceCulture); }
        }

        public static string NoValidWeightInstruction {
            get { return ResourceManager.GetString("NoValidWeightInstruction", resourceCulture); }
        }

        public static string NominalWeight {
            get { return ResourceManager.GetString("NominalWeight", resourceCulture); }
        }

        public static string None {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string NotAllowedCharacters {
            get { return ResourceManager.GetString("NotAllowedCharacters", resourceCulture); }
        }

        public static string NotAvailableForLft {
            get { return ResourceManager.GetString("NotAvailableForLft", resourceCulture); }
        }

        public static string NumberOfRanges {
            get { return ResourceManager.GetString("NumberOfRanges", resourceCulture); }
        }

        public static string NumberOfSeries {
            get { return ResourceManager.GetString("NumberOfSeries", resourceCulture); }
        }

        public static string Off {
            get { return ResourceManager.GetString("Off", resourceCulture); }
        }

        public static string On {
            get { return ResourceManager.GetString("On", resourceCulture); }
        }

        public static string OneSd {
            get { return ResourceManager.GetString("OneSd", resourceCulture); }
        }

        public static string OnlyLettersAndNumbersPlus {
            get { return ResourceManager.GetString("OnlyLettersAndNumbersPlus", resourceCulture); }
        }

        public static string OutOfLevel {
            get { return ResourceManager.GetString("OutOfLevel", resourceCulture); }
        }

        public static string OverallResultsTitle {
            get { return ResourceManager.GetString("OverallResultsTitle", resourceCulture); }
        }

        public static string ParameterSettingsReportTitle {
            get { return ResourceManager.GetString("ParameterSettingsReportTitle", resourceCulture); }
        }

        public static string PasswordProtectionIsCleared {
            get { return ResourceManager.GetString("PasswordProtectionIsCleared", resourceCulture); }
        }

        public static string PasswordSuccessfullyResetClickFinish {
            get { return ResourceManager.GetString("PasswordSuccessfullyResetClickFinish", resourceCulture); }
        }

        public static string Percent {
            get { return ResourceManager.GetString("Percent", resourceCulture); }
        }

        public static string PerformTasksStepByStep {
            get { return ResourceManager.GetString("PerformTasksStepByStep", resourceCulture); }
        }

        public static string PerformTheMotorTest {
            get { return ResourceManager.GetString("PerformTheMotorTest", resourceCulture); }
        }

        public static string PlacePreloadWeightMakeSureCloseToZero {
            get { return ResourceManager.GetString("PlacePreloadWeightMakeSureCloseToZero", resourceCulture); }
        }

        public static string PlaceTestWeightCenterPan {
            get { return ResourceManager.GetString("PlaceTestWeightCenterPan", resourceCulture); }
        }

        public static string PlaceTestWeightCombination {
            get { return ResourceManager.GetString("PlaceTestWeightCombination", resourceCulture); }
        }

        public static string PlaceTestWeightOnPan {
            get { return ResourceManager.GetString("PlaceTestWeightOnPan", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string PreparationInstruction {
            get { return ResourceManager.GetString("PreparationInstruction", resourceCulture); }
        }

        public static string PreparationTitle {
            get { return ResourceManager.GetString("PreparationTitle", resourceCulture); }
        }

        public static string PrepareTheFollowingWeights {
            get { return ResourceManager.GetString("PrepareTheFollowingWeights", resourceCulture); }
        }

        public static string ProcedureTextAsFoundAndAsLeft {
            get { return ResourceManager.GetString("ProcedureTextAsFoundAndAsLeft", resourceCulture); }
        }

        public static string ProcedureTextAsFoundOnly {
            get { return ResourceManager.GetString("ProcedureTextAsFoundOnly", resourceCulture); }
        }

        public static string ProcedureTextAsLeftOnly {
            get { return ResourceManager.GetString("ProcedureTextAsLeftOnly", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundAndAsLeft1 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundAndAsLeft1", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundAndAsLeft2 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundAndAsLeft2", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundAndAsLeft3 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundAndAsLeft3", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundAndAsLeft4 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundAndAsLeft4", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundOnly1 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundOnly1", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundOnly2 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundOnly2", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsFoundOnly3 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsFoundOnly3", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsLeftOnly1 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsLeftOnly1", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsLeftOnly2 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsLeftOnly2", resourceCulture); }
        }

        public static string ProcedureTextXPRXSRAsLeftOnly3 {
            get { return ResourceManager.GetString("ProcedureTextXPRXSRAsLeftOnly3", resourceCulture); }
        }

        public static string ProfileUsed {
            get { return ResourceManager.GetString("ProfileUsed", resourceCulture); }
        }

        public static string PushInternalWeight {
            get { return ResourceManager.GetString("PushInternalWeight", resourceCulture); }
        }

        public static string PxPumpsManualTestTitle {
            get { return ResourceManager.GetString("PxPumpsManualTestTitle", resourceCulture); }
        }

        public static string QualityCodeMismatchInstruction {
            get { return ResourceManager.GetString("QualityCodeMismatchInstruction", resourceCulture); }
        }

        public static string Readability {
            get { return ResourceManager.GetString("Readability", resourceCulture); }
        }

        public static string ReadabilityErrorMsg {
            get { return ResourceManager.GetString("ReadabilityErrorMsg", resourceCulture); }
        }

        public static string ReadabilityWarning {
            get { return ResourceManager.GetString("ReadabilityWarning", resourceCulture); }
        }

        public static string ReadyToFinishTheTask {
            get { return ResourceManager.GetString("ReadyToFinishTheTask", resourceCulture); }
        }

        public static string ReferenceResistorActivityTitle {
            get { return ResourceManager.GetString("ReferenceResistorActivityTitle", resourceCulture); }
        }

        public static string Referenceweight {
            get { return ResourceManager.GetString("Referenceweight", resourceCulture); }
        }

        public static string RegularExpressions {
            get { return ResourceManager.GetString("RegularExpressions", resourceCulture); }
        }

        public static string Remarks {
            get { return ResourceManager.GetString("Remarks", resourceCulture); }
        }

        public static string RemoveCauseAndRestartTest {
            get { return ResourceManager.GetString("RemoveCauseAndRestartTest", resourceCulture); }
        }

        public static string RemoveLastWeight {
            get { return ResourceManager.GetString("RemoveLastWeight", resourceCulture); }
        }

        public static string RemoveTestLoadPlacePreload {
            get { return ResourceManager.GetString("RemoveTestLoadPlacePreload", resourceCulture); }
        }

        public static string RemoveTestWeightInstruction {
            get { return ResourceManager.GetString("RemoveTestWeightInstruction", resourceCulture); }
        }

        public static string RemoveTestWeightOfInstruction {
            get { return ResourceManager.GetString("RemoveTestWeightOfInstruction", resourceCulture); }
        }

        public static string RepeatTestOrRepairBalanceInstruction {
            get { return ResourceManager.GetString("RepeatTestOrRepairBalanceInstruction", resourceCulture); }
        }

        public static string RepeatabilityABAWindowMc {
            get { return ResourceManager.GetString("RepeatabilityABAWindowMc", resourceCulture); }
        }

        public static string RepeatabilityABAWindowMcExtTestTitle {
            get { return ResourceManager.GetString("RepeatabilityABAWindowMcExtTestTitle", resourceCulture); }
        }

        public static string RepeatabilityABAextMCTestTitle {
            get { return ResourceManager.GetString("RepeatabilityABAextMCTestTitle", resourceCulture); }
        }

        public static string RepeatabilityABAintMCTestTitle {
            get { return ResourceManager.GetString("RepeatabilityABAintMCTestTitle", resourceCulture); }
        }

        public static string RepeatabilityAbaInternal {
            get { return ResourceManager.GetString("RepeatabilityAbaInternal", resourceCulture); }
        }

        public static string RepeatabilityAbaMandatory {
            get { return ResourceManager.GetString("RepeatabilityAbaMandatory", resourceCulture); }
        }

        public static string RepeatabilityAbaOptional {
            get { return ResourceManager.GetString("RepeatabilityAbaOptional", resourceCulture); }
        }

        public static string RepeatabilityCombinedMandatory {
            get { return ResourceManager.GetString("RepeatabilityCombinedMandatory", resourceCulture); }
        }

        public static string RepeatabilityCombinedOptional {
            get { return ResourceManager.GetString("RepeatabilityCombinedOptional", resourceCulture); }
        }

        public static string RepeatabilityCombinedextMCTestTitle {
            get { return ResourceManager.GetString("RepeatabilityCombinedextMCTestTitle", resourceCulture); }
        }

        public static string Replaced {
            get { return ResourceManager.GetString("Replaced", resourceCulture); }
        }

        public static string ReportExportFailedInstruction {
            get { return ResourceManager.GetString("ReportExportFailedInstruction", resourceCulture); }
        }

        public static string ReportExportedInstruction {
            get { return ResourceManager.GetString("ReportExportedInstruction", resourceCulture); }
        }

        public static string ReportSavedInstruction {
            get { return ResourceManager.GetString("ReportSavedInstruction", resourceCulture); }
        }

        public static string ReportUserRightsError {
            get { return ResourceManager.GetString("ReportUserRightsError", resourceCulture); }
        }

        public static string ReportsMenuGroup {
            get { return ResourceManager.GetString("ReportsMenuGroup", resourceCulture); }
        }

        public static string RequiredSafetyFactorIsNotAchieved {
            get { return ResourceManager.GetString("RequiredSafetyFactorIsNotAchieved", resourceCulture); }
        }

        public static string Reset {
            get { return ResourceManager.GetString("Reset", resourceCulture); }
        }

        public static string ResetMechanics {
            get { return ResourceManager.GetString("ResetMechanics", resourceCulture); }
        }

        public static string ResetPassword_s {
            get { return ResourceManager.GetString("ResetPassword_s", resourceCulture); }
        }

        public static string ResetRotationAdjustment {
            get { return ResourceManager.GetString("ResetRotationAdjustment", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string ResultsSeries {
            get { return ResourceManager.GetString("ResultsSeries", resourceCulture); }
        }

        public static string Right {
            get { return ResourceManager.GetString("Right", resourceCulture); }
        }

        public static string Rightfront {
            get { return ResourceManager.GetString("Rightfront", resourceCulture); }
        }

        public static string Rightrear {
            get { return ResourceManager.GetString("Rightrear", resourceCulture); }
        }

        public static string RotationPositionAdjustmentTitle {
            get { return ResourceManager.GetString("RotationPositionAdjustmentTitle", resourceCulture); }
        }

        public static string Save {
            get { return ResourceManager.GetString("Save", resourceCulture); }
        }

        public static string SecondUnit {
            get { return ResourceManager.GetString("SecondUnit", resourceCulture); }
        }

        public static string SelectAllModulesInstruction {
            get { return ResourceManager.GetString("SelectAllModulesInstruction", resourceCulture); }
        }

        public static string SelectAsFoundonlyAsLeftonlyAsFoundandAsLeft {
            get { return ResourceManager.GetString("SelectAsFoundonlyAsLeftonlyAsFoundandAsLeft", resourceCulture); }
        }

        public static string SelectCalibrationToPrepareWithRecertification {
            get { return ResourceManager.GetString("SelectCalibrationToPrepareWithRecertification", resourceCulture); }
        }

        public static string SelectFileTypeInstruction {
            get { return ResourceManager.GetString("SelectFileTypeInstruction", resourceCulture); }
        }

        public static string SelectFirmwareInstruction {
            get { return ResourceManager.GetString("SelectFirmwareInstruction", resourceCulture); }
        }

        public static string SelectFrequency {
            get { return ResourceManager.GetString("SelectFrequency", resourceCulture); }
        }

        public static string SelectLoadCellDataFileInstruction {
            get { return ResourceManager.GetString("SelectLoadCellDataFileInstruction", resourceCulture); }
        }

        public static string SelectMinWeigh {
            get { return ResourceManager.GetString("SelectMinWeigh", resourceCulture); }
        }

        public static string SelectMinWeighMethod {
            get { return ResourceManager.GetString("SelectMinWeighMethod", resourceCulture); }
        }

        public static string SelectOrType {
            get { return ResourceManager.GetString("SelectOrType", resourceCulture); }
        }

        public static string SelectThePasswordYouWantToReset {
            get { return ResourceManager.GetString("SelectThePasswordYouWantToReset", resourceCulture); }
        }

        public static string SelectTypeDataInstruction {
            get { return ResourceManager.GetString("SelectTypeDataInstruction", resourceCulture); }
        }

        public static string Sensitivity {
            get { return ResourceManager.GetString("Sensitivity", resourceCulture); }
        }

        public static string SensitivityOffset {
            get { return ResourceManager.GetString("SensitivityOffset", resourceCulture); }
        }

        public static string SensorNotAvailable {
            get { return ResourceManager.GetString("SensorNotAvailable", resourceCulture); }
        }

        public static string SerialNumber {
            get { return ResourceManager.GetString("SerialNumber", resourceCulture); }
        }

        public static string SerialNumberInstruction {
            get { return ResourceManager.GetString("SerialNumberInstruction", resourceCulture); }
        }

        public static string SerialNumberTitle {
            get { return ResourceManager.GetString("SerialNumberTitle", resourceCulture); }
        }

        public static string ServiceDataWorkflowTitle {
            get { return ResourceManager.GetString("ServiceDataWorkflowTitle", resourceCulture); }
        }

        public static string ServiceDate {
            get { return ResourceManager.GetString("ServiceDate", resourceCulture); }
        }

        public static string ServiceDateInstruction {
            get { return ResourceManager.GetString("ServiceDateInstruction", resourceCulture); }
        }

        public static string ServiceDateSubinstruction {
            get { return ResourceManager.GetString("ServiceDateSubinstruction", resourceCulture); }
        }

        public static string ServiceDateTitle {
            get { return ResourceManager.GetString("ServiceDateTitle", resourceCulture); }
        }

        public static string ServiceDateTodayOnlyInstruction {
            get { return ResourceManager.GetString("ServiceDateTodayOnlyInstruction", resourceCulture); }
        }

        public static string ServiceHistoryTitle {
            get { return ResourceManager.GetString("ServiceHistoryTitle", resourceCulture); }
        }

        public static string ServiceManualLink {
            get { return ResourceManager.GetString("ServiceManualLink", resourceCulture); }
        }

        public static string ServiceMenuLockInstruction {
            get { return ResourceManager.GetString("ServiceMenuLockInstruction", resourceCulture); }
        }

        public static string ServiceMenuLockTitle {
            get { return ResourceManager.GetString("ServiceMenuLockTitle", resourceCulture); }
        }

        public static string ServiceProviderInstruction {
            get { return ResourceManager.GetString("ServiceProviderInstruction", resourceCulture); }
        }

        public static string ServiceProviderSubinstruction {
            get { return ResourceManager.GetString("ServiceProviderSubinstruction", resourceCulture); }
        }

        public static string ServiceProviderTitle {
            get { return ResourceManager.GetString("ServiceProviderTitle", resourceCulture); }
        }

        public static string ServiceTechnician {
            get { return ResourceManager.GetString("ServiceTechnician", resourceCulture); }
        }

        public static string ServiceTechnicianSubinstruction {
            get { return ResourceManager.GetString("ServiceTechnicianSubinstruction", resourceCulture); }
        }

        public static string SetFactoryZeroAdjustmentTitle {
            get { return ResourceManager.GetString("SetFactoryZeroAdjustmentTitle", resourceCulture); }
        }

        public static string SetWeighingFilters {
            get { return ResourceManager.GetString("SetWeighingFilters", resourceCulture); }
        }

        public static string SetWeighingFiltersAccordingToTheSurroundingCondition {
            get { return ResourceManager.GetString("SetWeighingFiltersAccordingToTheSurroundingCondition", resourceCulture); }
        }

        public static string SevenConductivityIsfetKit {
            get { return ResourceManager.GetString("SevenConductivityIsfetKit", resourceCulture); }
        }

        public static string Signature {
            get { return ResourceManager.GetString("Signature", resourceCulture); }
        }

        public static string SmallestNetWeight {
            get { return ResourceManager.GetString("SmallestNetWeight", resourceCulture); }
        }

        public static string SoftwareVersion {
            get { return ResourceManager.GetString("SoftwareVersion", resourceCulture); }
        }

        public static string Source {
            get { return ResourceManager.GetString("Source", resourceCulture); }
        }

        public static string SpaceStartEndNotAllowed {
            get { return ResourceManager.GetString("SpaceStartEndNotAllowed", resourceCulture); }
        }

        public static string SpecificationMet {
            get { return ResourceManager.GetString("SpecificationMet", resourceCulture); }
        }

        public static string StabilizationTime {
            get { return ResourceManager.GetString("StabilizationTime", resourceCulture); }
        }

        public static string StandardAdjustmentTitle {
            get { return ResourceManager.GetString("StandardAdjustmentTitle", resourceCulture); }
        }

        public static string StandardDeviation {
            get { return ResourceManager.GetString("StandardDeviation", resourceCulture); }
        }

        public static string Start {
            get { return ResourceManager.GetString("Start", resourceCulture); }
        }

        public static string StartAdjustmentInstruction {
            get { return ResourceManager.GetString("StartAdjustmentInstruction", resourceCulture); }
        }

        public static string StartCalibrationOnCorners {
            get { return ResourceManager.GetString("StartCalibrationOnCorners", resourceCulture); }
        }

        public static string StartFirmwareUpdate {
            get { return ResourceManager.GetString("StartFirmwareUpdate", resourceCulture); }
        }

        public static string StartFirmwareUpdateInstruction {
            get { return ResourceManager.GetString("StartFirmwareUpdateInstruction", resourceCulture); }
        }

        public static string StartInternalCalibration {
            get { return ResourceManager.GetString("StartInternalCalibration", resourceCulture); }
        }

        public static string StartRepeatability {
            get { return ResourceManager.GetString("StartRepeatability", resourceCulture); }
        }

        public static string Status {
            get { return ResourceManager.GetString("Status", resourceCulture); }
        }

        public static string StdDeviationAba {
            get { return ResourceManager.GetString("StdDeviationAba", resourceCulture); }
        }

        public static string Suspend {
            get { return ResourceManager.GetString("Suspend", resourceCulture); }
        }

        public static string SwVersion {
            get { return ResourceManager.GetString("SwVersion", resourceCulture); }
        }

        public static string SwitchingToServiceModeInstruction {
            get { return ResourceManager.GetString("SwitchingToServiceModeInstruction", resourceCulture); }
        }

        public static string SwitchingToServiceModeNotPossible {
            get { return ResourceManager.GetString("SwitchingToServiceModeNotPossible", resourceCulture); }
        }

        public static string SwitchingToUserModeInstruction {
            get { return ResourceManager.GetString("SwitchingToUserModeInstruction", resourceCulture); }
        }

        public static string SystemNumberTitle {
            get { return ResourceManager.GetString("SystemNumberTitle", resourceCulture); }
        }

        public static string TakingMeasurementInstruction {
            get { return ResourceManager.GetString("TakingMeasurementInstruction", resourceCulture); }
        }

        public static string TaringInstruction {
            get { return ResourceManager.GetString("TaringInstruction", resourceCulture); }
        }

        public static string Task {
            get { return ResourceManager.GetString("Task", resourceCulture); }
        }

        public static string TdnrDownloadFailedInstruction {
            get { return ResourceManager.GetString("TdnrDownloadFailedInstruction", resourceCulture); }
        }

        public static string TestCanceledInstruction {
            get { return ResourceManager.GetString("TestCanceledInstruction", resourceCulture); }
        }

        public static string TestFailedInstruction {
            get { return ResourceManager.GetString("TestFailedInstruction", resourceCulture); }
        }

        public static string TestPassedInstruction {
            get { return ResourceManager.GetString("TestPassedInstruction", resourceCulture); }
        }

        public static string TestResult {
            get { return ResourceManager.GetString("TestResult", resourceCulture); }
        }

        public static string TestResultFailed {
            get { return ResourceManager.GetString("TestResultFailed", resourceCulture); }
        }

        public static string TestResultPassed {
            get { return ResourceManager.GetString("TestResultPassed", resourceCulture); }
        }

        public static string TestSettingsTitle {
            get { return ResourceManager.GetString("TestSettingsTitle", resourceCulture); }
        }

        public static string TestWeightTitle {
            get { return ResourceManager.GetString("TestWeightTitle", resourceCulture); }
        }

        public static string Testload {
            get { return ResourceManager.GetString("Testload", resourceCulture); }
        }

        public static string TestsMenuGroup {
            get { return ResourceManager.GetString("TestsMenuGroup", resourceCulture); }
        }

        public static string TheCellParametersHaveBeenSavedWithWarnings {
            get { return ResourceManager.GetString("TheCellParametersHaveBeenSavedWithWarnings", resourceCulture); }
        }

        public static string TheFollowingToolFilesAreMissing {
            get { return ResourceManager.GetString("TheFollowingToolFilesAreMissing", resourceCulture); }
        }

        public static string TheSelectedFileDoesNotMatch {
            get { return ResourceManager.GetString("TheSelectedFileDoesNotMatch", resourceCulture); }
        }

        public static string TheSelectedFileDoesNotMatchDevice {
            get { return ResourceManager.GetString("TheSelectedFileDoesNotMatchDevice", resourceCulture); }
        }

        public static string TheSelectedFileIsNotValid {
            get { return ResourceManager.GetString("TheSelectedFileIsNotValid", resourceCulture); }
        }

        public static string ThreeSd {
            get { return ResourceManager.GetString("ThreeSd", resourceCulture); }
        }

        public static string Timeout {
            get { return ResourceManager.GetString("Timeout", resourceCulture); }
        }

        public static string ToValue {
            get { return ResourceManager.GetString("ToValue", resourceCulture); }
        }

        public static string Tolerance {
            get { return ResourceManager.GetString("Tolerance", resourceCulture); }
        }

        public static string ToleranceProfileNameAlreadyExists {
            get { return ResourceManager.GetString("ToleranceProfileNameAlreadyExists", resourceCulture); }
        }

        public static string ToleranceProfileTitle {
            get { return ResourceManager.GetString("ToleranceProfileTitle", resourceCulture); }
        }

        public static string True {
            get { return ResourceManager.GetString("True", resourceCulture); }
        }

        public static string TwoSd {
            get { return ResourceManager.GetString("TwoSd", resourceCulture); }
        }

        public static string TypeDataTitle {
            get { return ResourceManager.GetString("TypeDataTitle", resourceCulture); }
        }

        public static string Unit {
            get { return ResourceManager.GetString("Unit", resourceCulture); }
        }

        public static string UnitDefinedInDsmNotG {
            get { return ResourceManager.GetString("UnitDefinedInDsmNotG", resourceCulture); }
        }

        public static string UnitDefinedInDsmNotG_SetToG_StartAgain {
            get { return ResourceManager.GetString("UnitDefinedInDsmNotG_SetToG_StartAgain", resourceCulture); }
        }

        public static string UnitDefinedInDsmNotSupported {
            get { return ResourceManager.GetString("UnitDefinedInDsmNotSupported", resourceCulture); }
        }

        public static string UnloadingInternalWeightInstruction {
            get { return ResourceManager.GetString("UnloadingInternalWeightInstruction", resourceCulture); }
        }

        public static string UnsupportedDsmUnitError {
            get { return ResourceManager.GetString("UnsupportedDsmUnitError", resourceCulture); }
        }

        public static string UnsupportedDsmUnitInstruction {
            get { return ResourceManager.GetString("UnsupportedDsmUnitInstruction", resourceCulture); }
        }

        public static string ValueCannotBeZeroOrNegative {
            get { return ResourceManager.GetString("ValueCannotBeZeroOrNegative", resourceCulture); }
        }

        public static string ValueMusBeWithin1to60sec {
            get { return ResourceManager.GetString("ValueMusBeWithin1to60sec", resourceCulture); }
        }

        public static string ValueMustBeBetween15PercentAndMaxCapacity {
            get { return ResourceManager.GetString("ValueMustBeBetween15PercentAndMaxCapacity", resourceCulture); }
        }

        public static string ValueMustBeBetween16And50Percent {
            get { return ResourceManager.GetString("ValueMustBeBetween16And50Percent", resourceCulture); }
        }

        public static string ValueMustBeBetween30And100Percent {
            get { return ResourceManager.GetString("ValueMustBeBetween30And100Percent", resourceCulture); }
        }

        public static string ValueMustNotBeEmptyand {
            get { return ResourceManager.GetString("ValueMustNotBeEmptyand", resourceCulture); }
        }

        public static string ValueRelease {
            get { return ResourceManager.GetString("ValueRelease", resourceCulture); }
        }

        public static string Values {
            get { return ResourceManager.GetString("Values", resourceCulture); }
        }

        public static string VisualChecksTitle {
            get { return ResourceManager.GetString("VisualChecksTitle", resourceCulture); }
        }

        public static string VisualInspectionTitle {
            get { return ResourceManager.GetString("VisualInspectionTitle", resourceCulture); }
        }

        public static string WaitStartDelayInstruction {
            get { return ResourceManager.GetString("WaitStartDelayInstruction", resourceCulture); }
        }

        public static string WaitingForStabilityInstruction {
            get { return ResourceManager.GetString("WaitingForStabilityInstruction", resourceCulture); }
        }

        public static string WantExitServiceMode {
            get { return ResourceManager.GetString("WantExitServiceMode", resourceCulture); }
        }

        public static string WeighingMode {
            get { return ResourceManager.GetString("WeighingMode", resourceCulture); }
        }

        public static string WeighingPanType {
            get { return ResourceManager.GetString("WeighingPanType", resourceCulture); }
        }

        public static string WeighingTolerance {
            get { return ResourceManager.GetString("WeighingTolerance", resourceCulture); }
        }

        public static string WeightClass {
            get { return ResourceManager.GetString("WeightClass", resourceCulture); }
        }

        public static string WithRefWeight {
            get { return ResourceManager.GetString("WithRefWeight", resourceCulture); }
        }

        public static string WithReferenceWeightCertificate {
            get { return ResourceManager.GetString("WithReferenceWeightCertificate", resourceCulture); }
        }

        public static string WithoutRefWeight {
            get { return ResourceManager.GetString("WithoutRefWeight", resourceCulture); }
        }

        public static string WithoutReferenceWeightCertificate {
            get { return ResourceManager.GetString("WithoutReferenceWeightCertificate", resourceCulture); }
        }

        public static string WorkflowMenuGroup {
            get { return ResourceManager.GetString("WorkflowMenuGroup", resourceCulture); }
        }

        public static string WrongLoadCellDataFileInstruction {
            get { return ResourceManager.GetString("WrongLoadCellDataFileInstruction", resourceCulture); }
        }

        public static string Yes {
            get { return ResourceManager.GetString("Yes", resourceCulture); }
        }

        public static string ZeroDriftCompensation {
            get { return ResourceManager.GetString("ZeroDriftCompensation", resourceCulture); }
        }

        public static string ZeroingFailed {
            get { return ResourceManager.GetString("ZeroingFailed", resourceCulture); }
        }
    }
}
