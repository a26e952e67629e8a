namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CellulaText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CellulaText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties.CellulaText", typeof(CellulaText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AdapterDetection {
            get { return ResourceManager.GetString("AdapterDetection", resourceCulture); }
        }

        public static string AdapterIsPresentAndNotDamaged {
            get { return ResourceManager.GetString("AdapterIsPresentAndNotDamaged", resourceCulture); }
        }

        public static string AdapterSlotIsFreeOfVisibleContaminationOrBuildupOfDustAndDirt {
            get { return ResourceManager.GetString("AdapterSlotIsFreeOfVisibleContaminationOrBuildupOfDustAndDirt", resourceCulture); }
        }

        public static string AdapterTypeLabelIsPresent {
            get { return ResourceManager.GetString("AdapterTypeLabelIsPresent", resourceCulture); }
        }

        public static string Algorithm {
            get { return ResourceManager.GetString("Algorithm", resourceCulture); }
        }

        public static string AllItemsAreInPlaceAndTestEquipmentIsRemoved {
            get { return ResourceManager.GetString("AllItemsAreInPlaceAndTestEquipmentIsRemoved", resourceCulture); }
        }

        public static string AppAlgoVersion {
            get { return ResourceManager.GetString("AppAlgoVersion", resourceCulture); }
        }

        public static string AppVersion {
            get { return ResourceManager.GetString("AppVersion", resourceCulture); }
        }

        public static string ApplyTheServiceStickers {
            get { return ResourceManager.GetString("ApplyTheServiceStickers", resourceCulture); }
        }

        public static string BatteryStateReadout {
            get { return ResourceManager.GetString("BatteryStateReadout", resourceCulture); }
        }

        public static string CableCanBeAssembledWithTheProngs {
            get { return ResourceManager.GetString("CableCanBeAssembledWithTheProngs", resourceCulture); }
        }

        public static string CellCount {
            get { return ResourceManager.GetString("CellCount", resourceCulture); }
        }

        public static string CellCountAndViability {
            get { return ResourceManager.GetString("CellCountAndViability", resourceCulture); }
        }

        public static string CertificateUserRightsError {
            get { return ResourceManager.GetString("CertificateUserRightsError", resourceCulture); }
        }

        public static string CheckAndTestInstruction {
            get { return ResourceManager.GetString("CheckAndTestInstruction", resourceCulture); }
        }

        public static string Checklists {
            get { return ResourceManager.GetString("Checklists", resourceCulture); }
        }

        public static string CleanExternalPowerSupplyAdapterAndCables {
            get { return ResourceManager.GetString("CleanExternalPowerSupplyAdapterAndCables", resourceCulture); }
        }

        public static string CleanHousingAndLidFeet {
            get { return ResourceManager.GetString("CleanHousingAndLidFeet", resourceCulture); }
        }

        public static string CleanTheSensorsAndAdapterSlot {
            get { return ResourceManager.GetString("CleanTheSensorsAndAdapterSlot", resourceCulture); }
        }

        public static string CleaningActivityName {
            get { return ResourceManager.GetString("CleaningActivityName", resourceCulture); }
        }

        public static string CleaningInstruction {
            get { return ResourceManager.GetString("CleaningInstruction", resourceCulture); }
        }

        public static string ClickCancel {
            get { return ResourceManager.GetString("ClickCancel", resourceCulture); }
        }

        public static string ClickFinishToEndTask {
            get { return ResourceManager.GetString("ClickFinishToEndTask", resourceCulture); }
        }

        public static string ClickTheTestButtons {
            get { return ResourceManager.GetString("ClickTheTestButtons", resourceCulture); }
        }

        public static string CompletePrintServiceReport {
            get { return ResourceManager.GetString("CompletePrintServiceReport", resourceCulture); }
        }

        public static string Concentration_1 {
            get { return ResourceManager.GetString("Concentration_1", resourceCulture); }
        }

        public static string Concentration_2 {
            get { return ResourceManager.GetString("Concentration_2", resourceCulture); }
        }

        public static string Concentration_3 {
            get { return ResourceManager.GetString("Concentration_3", resourceCulture); }
        }

        public static string Concentration_4 {
            get { return ResourceManager.GetString("Concentration_4", resourceCulture); }
        }

        public static string Concentration_5 {
            get { return ResourceManager.GetString("Concentration_5", resourceCulture); }
        }

        public static string Concentration_6 {
            get { return ResourceManager.GetString("Concentration_6", resourceCulture); }
        }

        public static string ConfirmClosingStepsByClickFinish {
            get { return ResourceManager.GetString("ConfirmClosingStepsByClickFinish", resourceCulture); }
        }

        public static string CreatePVKCertificate {
            get { return ResourceManager.GetString("CreatePVKCertificate", resourceCulture); }
        }

        public static string DeviceData {
            get { return ResourceManager.GetString("DeviceData", resourceCulture); }
        }

        public static string DiagnosticsTestsTitle {
            get { return ResourceManager.GetString("DiagnosticsTestsTitle", resourceCulture); }
        }

        public static string DifferenceConcentration {
            get { return ResourceManager.GetString("DifferenceConcentration", resourceCulture); }
        }

        public static string DisplayFunctionsWithoutErrors {
            get { return ResourceManager.GetString("DisplayFunctionsWithoutErrors", resourceCulture); }
        }

        public static string DisplayHasNoDeadPixels {
            get { return ResourceManager.GetString("DisplayHasNoDeadPixels", resourceCulture); }
        }

        public static string DoNotCloseThisTaskUntilTheUpdateHasFinished {
            get { return ResourceManager.GetString("DoNotCloseThisTaskUntilTheUpdateHasFinished", resourceCulture); }
        }

        public static string EmptyString {
            get { return ResourceManager.GetString("EmptyString", resourceCulture); }
        }

        public static string ExpiryDate {
            get { return ResourceManager.GetString("ExpiryDate", resourceCulture); }
        }

        public static string Fail {
            get { return ResourceManager.GetString("Fail", resourceCulture); }
        }

        public static string Failed {
            get { return ResourceManager.GetString("Failed", resourceCulture); }
        }

        public static string FanCheck {
            get { return ResourceManager.GetString("FanCheck", resourceCulture); }
        }

        public static string FieldMustBeExactCharacterLength {
            get { return ResourceManager.GetString("FieldMustBeExactCharacterLength", resourceCulture); }
        }

        public static string FinishMaintenanceAsDescribedBelow {
            get { return ResourceManager.GetString("FinishMaintenanceAsDescribedBelow", resourceCulture); }
        }

        public static string FinishPVAsDescribedBelow {
            get { return ResourceManager.GetString("FinishPVAsDescribedBelow", resourceCulture); }
        }

        public static string FreeMemoryAvailable {
            get { return ResourceManager.GetString("FreeMemoryAvailable", resourceCulture); }
        }

        public static string FunctionTest {
            get { return ResourceManager.GetString("FunctionTest", resourceCulture); }
        }

        public static string FunctionalTestPreparationInstruction {
            get { return ResourceManager.GetString("FunctionalTestPreparationInstruction", resourceCulture); }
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

        public static string Functionalchecks {
            get { return ResourceManager.GetString("Functionalchecks", resourceCulture); }
        }

        public static string HardwareVersion {
            get { return ResourceManager.GetString("HardwareVersion", resourceCulture); }
        }

        public static string Home {
            get { return ResourceManager.GetString("Home", resourceCulture); }
        }

        public static string HousingIsNotDamaged {
            get { return ResourceManager.GetString("HousingIsNotDamaged", resourceCulture); }
        }

        public static string InformCustomerAboutAnyDeviations {
            get { return ResourceManager.GetString("InformCustomerAboutAnyDeviations", resourceCulture); }
        }

        public static string InstrumentInformationFromXml {
            get { return ResourceManager.GetString("InstrumentInformationFromXml", resourceCulture); }
        }

        public static string InterfaceTestsTitle {
            get { return ResourceManager.GetString("InterfaceTestsTitle", resourceCulture); }
        }

        public static string LidOfTheDeviceIsProperlyMountedMovesSmoothlyAndClosesProperly {
            get { return ResourceManager.GetString("LidOfTheDeviceIsProperlyMountedMovesSmoothlyAndClosesProperly", resourceCulture); }
        }

        public static string LightSourceCheck {
            get { return ResourceManager.GetString("LightSourceCheck", resourceCulture); }
        }

        public static string LotNumber {
            get { return ResourceManager.GetString("LotNumber", resourceCulture); }
        }

        public static string MaintenanceReportProcedure {
            get { return ResourceManager.GetString("MaintenanceReportProcedure", resourceCulture); }
        }

        public static string MaintenanceReportTitle {
            get { return ResourceManager.GetString("MaintenanceReportTitle", resourceCulture); }
        }

        public static string MakeSureDeviceIsCleanAndReadyToUse {
            get { return ResourceManager.GetString("MakeSureDeviceIsCleanAndReadyToUse", resourceCulture); }
        }

        public static string MakeSurePVCertificateIsCreatedAfterPm {
            get { return ResourceManager.GetString("MakeSurePVCertificateIsCreatedAfterPm", resourceCulture); }
        }

        public static string MakeSureWorkEnvironmentIsClean {
            get { return ResourceManager.GetString("MakeSureWorkEnvironmentIsClean", resourceCulture); }
        }

        public static string Mandatory {
            get { return ResourceManager.GetString("Mandatory", resourceCulture); }
        }

        public static string MeasuredConcentration {
            get { return ResourceManager.GetString("MeasuredConcentration", resourceCulture); }
        }

        public static string MemoryAvailability {
            get { return ResourceManager.GetString("MemoryAvailability", resourceCulture); }
        }

        public static string MicroscopeSensorCheck {
            get { return ResourceManager.GetString("MicroscopeSensorCheck", resourceCulture); }
        }

        public static string MicroscopeSensorCleanliness {
            get { return ResourceManager.GetString("MicroscopeSensorCleanliness", resourceCulture); }
        }

        public static string NA {
            get { return ResourceManager.GetString("NA", resourceCulture); }
        }

        public static string NominalConcentration {
            get { return ResourceManager.GetString("NominalConcentration", resourceCulture); }
        }

        public static string NumberOfMeasurementsStored {
            get { return ResourceManager.GetString("NumberOfMeasurementsStored", resourceCulture); }
        }

        public static string Optional {
            get { return ResourceManager.GetString("Optional", resourceCulture); }
        }

        public static string Passed {
            get { return ResourceManager.GetString("Passed", resourceCulture); }
        }

        public static string PasswordResetInstruction {
            get { return ResourceManager.GetString("PasswordResetInstruction", resourceCulture); }
        }

        public static string PasswordResetResultInstruction {
            get { return ResourceManager.GetString("PasswordResetResultInstruction", resourceCulture); }
        }

        public static string PasswordResetTitle {
            get { return ResourceManager.GetString("PasswordResetTitle", resourceCulture); }
        }

        public static string PerformanceVerification {
            get { return ResourceManager.GetString("PerformanceVerification", resourceCulture); }
        }

        public static string PerformanceVerificationCertificateTitle {
            get { return ResourceManager.GetString("PerformanceVerificationCertificateTitle", resourceCulture); }
        }

        public static string PerformanceVerificationPreparationInstruction {
            get { return ResourceManager.GetString("PerformanceVerificationPreparationInstruction", resourceCulture); }
        }

        public static string PerformanceVerificationReportProcedure {
            get { return ResourceManager.GetString("PerformanceVerificationReportProcedure", resourceCulture); }
        }

        public static string PerformanceVerificationWorkInstructionDocName {
            get { return ResourceManager.GetString("PerformanceVerificationWorkInstructionDocName", resourceCulture); }
        }

        public static string PerformanceVerificationWorkInstructionDocTitle {
            get { return ResourceManager.GetString("PerformanceVerificationWorkInstructionDocTitle", resourceCulture); }
        }

        public static string PerformanceVerificationWorkflowInstruction {
            get { return ResourceManager.GetString("PerformanceVerificationWorkflowInstruction", resourceCulture); }
        }

        public static string PlatformVersion {
            get { return ResourceManager.GetString("PlatformVersion", resourceCulture); }
        }

        public static string PleaseCheckTheSoftwareVersionOnTheDevice {
            get { return ResourceManager.GetString("PleaseCheckTheSoftwareVersionOnTheDevice", resourceCulture); }
        }

        public static string PowerButtonIsResponsive {
            get { return ResourceManager.GetString("PowerButtonIsResponsive", resourceCulture); }
        }

        public static string PowerSupplyIsOriginalTheCablesAndConnectorsAreNotDamaged {
            get { return ResourceManager.GetString("PowerSupplyIsOriginalTheCablesAndConnectorsAreNotDamaged", resourceCulture); }
        }

        public static string Preparation {
            get { return ResourceManager.GetString("Preparation", resourceCulture); }
        }

        public static string ProngsAreCorrectCountrySpecific {
            get { return ResourceManager.GetString("ProngsAreCorrectCountrySpecific", resourceCulture); }
        }

        public static string PvkDefaultTolerance {
            get { return ResourceManager.GetString("PvkDefaultTolerance", resourceCulture); }
        }

        public static string RawData {
            get { return ResourceManager.GetString("RawData", resourceCulture); }
        }

        public static string ReferenceConcentration {
            get { return ResourceManager.GetString("ReferenceConcentration", resourceCulture); }
        }

        public static string Repetitions {
            get { return ResourceManager.GetString("Repetitions", resourceCulture); }
        }

        public static string ReportCreation {
            get { return ResourceManager.GetString("ReportCreation", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string RfidReadWrite {
            get { return ResourceManager.GetString("RfidReadWrite", resourceCulture); }
        }

        public static string SampleCarrierDetection {
            get { return ResourceManager.GetString("SampleCarrierDetection", resourceCulture); }
        }

        public static string ScrewsAreInPlaceAndTight {
            get { return ResourceManager.GetString("ScrewsAreInPlaceAndTight", resourceCulture); }
        }

        public static string SeeTheUpdateStatusOnTheDeviceDisplay {
            get { return ResourceManager.GetString("SeeTheUpdateStatusOnTheDeviceDisplay", resourceCulture); }
        }

        public static string SerialNumber {
            get { return ResourceManager.GetString("SerialNumber", resourceCulture); }
        }

        public static string SetToShippingModeFail {
            get { return ResourceManager.GetString("SetToShippingModeFail", resourceCulture); }
        }

        public static string SetToShippingModeFinalInstruction {
            get { return ResourceManager.GetString("SetToShippingModeFinalInstruction", resourceCulture); }
        }

        public static string SetToShippingModeInstruction {
            get { return ResourceManager.GetString("SetToShippingModeInstruction", resourceCulture); }
        }

        public static string SetToShippingModeTitle {
            get { return ResourceManager.GetString("SetToShippingModeTitle", resourceCulture); }
        }

        public static string SoftwarePlattform {
            get { return ResourceManager.GetString("SoftwarePlattform", resourceCulture); }
        }

        public static string StatusLightFunctionsProperly {
            get { return ResourceManager.GetString("StatusLightFunctionsProperly", resourceCulture); }
        }

        public static string StatusLightTest {
            get { return ResourceManager.GetString("StatusLightTest", resourceCulture); }
        }

        public static string TalkToCustomerIfThereAreProblemsDuringServiceVisit {
            get { return ResourceManager.GetString("TalkToCustomerIfThereAreProblemsDuringServiceVisit", resourceCulture); }
        }

        public static string TestIsRunningWaitingForTheResult {
            get { return ResourceManager.GetString("TestIsRunningWaitingForTheResult", resourceCulture); }
        }

        public static string TestSlideType {
            get { return ResourceManager.GetString("TestSlideType", resourceCulture); }
        }

        public static string TestWithPfkSlidesInstructions {
            get { return ResourceManager.GetString("TestWithPfkSlidesInstructions", resourceCulture); }
        }

        public static string TestWithPfkSlidesInstructions3 {
            get { return ResourceManager.GetString("TestWithPfkSlidesInstructions3", resourceCulture); }
        }

        public static string TestWithPvkTestSlides {
            get { return ResourceManager.GetString("TestWithPvkTestSlides", resourceCulture); }
        }

        public static string Tests {
            get { return ResourceManager.GetString("Tests", resourceCulture); }
        }

        public static string ThreeRubberFeetArePresentOnTheBottomOfTheDevice {
            get { return ResourceManager.GetString("ThreeRubberFeetArePresentOnTheBottomOfTheDevice", resourceCulture); }
        }

        public static string TimeStampTestComplete {
            get { return ResourceManager.GetString("TimeStampTestComplete", resourceCulture); }
        }

        public static string Tolerance {
            get { return ResourceManager.GetString("Tolerance", resourceCulture); }
        }

        public static string Tools {
            get { return ResourceManager.GetString("Tools", resourceCulture); }
        }

        public static string TotalMemoryExisting {
            get { return ResourceManager.GetString("TotalMemoryExisting", resourceCulture); }
        }

        public static string TotalNumberOfFullChargingCycles {
            get { return ResourceManager.GetString("TotalNumberOfFullChargingCycles", resourceCulture); }
        }

        public static string TotalNumberOfMeasurementsPerformed {
            get { return ResourceManager.GetString("TotalNumberOfMeasurementsPerformed", resourceCulture); }
        }

        public static string TotalWorkingtimeOfBattery {
            get { return ResourceManager.GetString("TotalWorkingtimeOfBattery", resourceCulture); }
        }

        public static string TotalWorkingtimeOfDevice {
            get { return ResourceManager.GetString("TotalWorkingtimeOfDevice", resourceCulture); }
        }

        public static string TouchFunctionalityWorksProperly {
            get { return ResourceManager.GetString("TouchFunctionalityWorksProperly", resourceCulture); }
        }

        public static string TouchscreenHasNoSignsOfWearOrDamage {
            get { return ResourceManager.GetString("TouchscreenHasNoSignsOfWearOrDamage", resourceCulture); }
        }

        public static string UpdateFinished {
            get { return ResourceManager.GetString("UpdateFinished", resourceCulture); }
        }

        public static string UsbCPort {
            get { return ResourceManager.GetString("UsbCPort", resourceCulture); }
        }

        public static string Visualchecks {
            get { return ResourceManager.GetString("Visualchecks", resourceCulture); }
        }

        public static string WifiModule {
            get { return ResourceManager.GetString("WifiModule", resourceCulture); }
        }

        public static string Workflows {
            get { return ResourceManager.GetString("Workflows", resourceCulture); }
        }
    }
}
