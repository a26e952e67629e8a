namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class OsmanthusText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal OsmanthusText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties.OsmanthusText", typeof(OsmanthusText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AfterSetLampUsage {
            get { return ResourceManager.GetString("AfterSetLampUsage", resourceCulture); }
        }

        public static string Air {
            get { return ResourceManager.GetString("Air", resourceCulture); }
        }

        public static string ArgumentExceptionEmptyFieldNotAllowed {
            get { return ResourceManager.GetString("ArgumentExceptionEmptyFieldNotAllowed", resourceCulture); }
        }

        public static string AsFound {
            get { return ResourceManager.GetString("AsFound", resourceCulture); }
        }

        public static string AsLeft {
            get { return ResourceManager.GetString("AsLeft", resourceCulture); }
        }

        public static string Barcode {
            get { return ResourceManager.GetString("Barcode", resourceCulture); }
        }

        public static string BaselineFlatness {
            get { return ResourceManager.GetString("BaselineFlatness", resourceCulture); }
        }

        public static string BeforeSetLampUsage {
            get { return ResourceManager.GetString("BeforeSetLampUsage", resourceCulture); }
        }

        public static string CertificateFrontPageTitle {
            get { return ResourceManager.GetString("CertificateFrontPageTitle", resourceCulture); }
        }

        public static string CertificateReportProcedure {
            get { return ResourceManager.GetString("CertificateReportProcedure", resourceCulture); }
        }

        public static string Check {
            get { return ResourceManager.GetString("Check", resourceCulture); }
        }

        public static string Checklist {
            get { return ResourceManager.GetString("Checklist", resourceCulture); }
        }

        public static string Checklists {
            get { return ResourceManager.GetString("Checklists", resourceCulture); }
        }

        public static string CleaningTask {
            get { return ResourceManager.GetString("CleaningTask", resourceCulture); }
        }

        public static string ClickFinishToResetActualLampUsageValue {
            get { return ResourceManager.GetString("ClickFinishToResetActualLampUsageValue", resourceCulture); }
        }

        public static string ClickFinishToSaveTheResults {
            get { return ResourceManager.GetString("ClickFinishToSaveTheResults", resourceCulture); }
        }

        public static string ClickStartToRunTheMethod {
            get { return ResourceManager.GetString("ClickStartToRunTheMethod", resourceCulture); }
        }

        public static string ConnectionFailed {
            get { return ResourceManager.GetString("ConnectionFailed", resourceCulture); }
        }

        public static string CopyTheFile {
            get { return ResourceManager.GetString("CopyTheFile", resourceCulture); }
        }

        public static string CurrentReferenceEnergy {
            get { return ResourceManager.GetString("CurrentReferenceEnergy", resourceCulture); }
        }

        public static string CurrentSampleEnergy {
            get { return ResourceManager.GetString("CurrentSampleEnergy", resourceCulture); }
        }

        public static string CurrentWavelength {
            get { return ResourceManager.GetString("CurrentWavelength", resourceCulture); }
        }

        public static string DeviceData {
            get { return ResourceManager.GetString("DeviceData", resourceCulture); }
        }

        public static string Failed {
            get { return ResourceManager.GetString("Failed", resourceCulture); }
        }

        public static string FilterInitialization {
            get { return ResourceManager.GetString("FilterInitialization", resourceCulture); }
        }

        public static string FilterPosition {
            get { return ResourceManager.GetString("FilterPosition", resourceCulture); }
        }

        public static string GratingInitialization {
            get { return ResourceManager.GetString("GratingInitialization", resourceCulture); }
        }

        public static string HistoryExportTitle {
            get { return ResourceManager.GetString("HistoryExportTitle", resourceCulture); }
        }

        public static string Hours {
            get { return ResourceManager.GetString("Hours", resourceCulture); }
        }

        public static string LampUsage {
            get { return ResourceManager.GetString("LampUsage", resourceCulture); }
        }

        public static string LampUsagePropertyName {
            get { return ResourceManager.GetString("LampUsagePropertyName", resourceCulture); }
        }

        public static string LidLockerInGoodCondition {
            get { return ResourceManager.GetString("LidLockerInGoodCondition", resourceCulture); }
        }

        public static string LidStatus {
            get { return ResourceManager.GetString("LidStatus", resourceCulture); }
        }

        public static string LightSourceInitialization {
            get { return ResourceManager.GetString("LightSourceInitialization", resourceCulture); }
        }

        public static string LoadModelTypeTitle {
            get { return ResourceManager.GetString("LoadModelTypeTitle", resourceCulture); }
        }

        public static string LoadSerialNumberTitle {
            get { return ResourceManager.GetString("LoadSerialNumberTitle", resourceCulture); }
        }

        public static string Low {
            get { return ResourceManager.GetString("Low", resourceCulture); }
        }

        public static string MaintenanceReportFrontPageTitle {
            get { return ResourceManager.GetString("MaintenanceReportFrontPageTitle", resourceCulture); }
        }

        public static string MessageFromTheDevice {
            get { return ResourceManager.GetString("MessageFromTheDevice", resourceCulture); }
        }

        public static string MethodCancelled {
            get { return ResourceManager.GetString("MethodCancelled", resourceCulture); }
        }

        public static string MethodFailedOnTheDevice {
            get { return ResourceManager.GetString("MethodFailedOnTheDevice", resourceCulture); }
        }

        public static string MethodFinished {
            get { return ResourceManager.GetString("MethodFinished", resourceCulture); }
        }

        public static string ModelType {
            get { return ResourceManager.GetString("ModelType", resourceCulture); }
        }

        public static string MustBeTenCharacters {
            get { return ResourceManager.GetString("MustBeTenCharacters", resourceCulture); }
        }

        public static string NA {
            get { return ResourceManager.GetString("NA", resourceCulture); }
        }

        public static string NoCleaningRepairOrAdjustment {
            get { return ResourceManager.GetString("NoCleaningRepairOrAdjustment", resourceCulture); }
        }

        public static string NotPerformed {
            get { return ResourceManager.GetString("NotPerformed", resourceCulture); }
        }

        public static string OnlyLettersAndNumbersPlus {
            get { return ResourceManager.GetString("OnlyLettersAndNumbersPlus", resourceCulture); }
        }

        public static string OnlyPositiveWholeNumbers {
            get { return ResourceManager.GetString("OnlyPositiveWholeNumbers", resourceCulture); }
        }

        public static string OpticalUnitId {
            get { return ResourceManager.GetString("OpticalUnitId", resourceCulture); }
        }

        public static string OpticalUnitIdNumberInstruction {
            get { return ResourceManager.GetString("OpticalUnitIdNumberInstruction", resourceCulture); }
        }

        public static string Passed {
            get { return ResourceManager.GetString("Passed", resourceCulture); }
        }

        public static string Phase {
            get { return ResourceManager.GetString("Phase", resourceCulture); }
        }

        public static string PhotometricAccuracy {
            get { return ResourceManager.GetString("PhotometricAccuracy", resourceCulture); }
        }

        public static string PhotometricNoise {
            get { return ResourceManager.GetString("PhotometricNoise", resourceCulture); }
        }

        public static string Reference {
            get { return ResourceManager.GetString("Reference", resourceCulture); }
        }

        public static string ResetLampUsageTitle {
            get { return ResourceManager.GetString("ResetLampUsageTitle", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string ResultFile {
            get { return ResourceManager.GetString("ResultFile", resourceCulture); }
        }

        public static string SampleHolderPosition {
            get { return ResourceManager.GetString("SampleHolderPosition", resourceCulture); }
        }

        public static string SelectGetFileToCopyHistoryFile {
            get { return ResourceManager.GetString("SelectGetFileToCopyHistoryFile", resourceCulture); }
        }

        public static string SelectModelTypeInstruction {
            get { return ResourceManager.GetString("SelectModelTypeInstruction", resourceCulture); }
        }

        public static string SerialNumber {
            get { return ResourceManager.GetString("SerialNumber", resourceCulture); }
        }

        public static string SerialNumberInstruction {
            get { return ResourceManager.GetString("SerialNumberInstruction", resourceCulture); }
        }

        public static string SetLampUsageTitle {
            get { return ResourceManager.GetString("SetLampUsageTitle", resourceCulture); }
        }

        public static string SetNewLampUsageValue {
            get { return ResourceManager.GetString("SetNewLampUsageValue", resourceCulture); }
        }

        public static string SetOpticalUnitIdTitle {
            get { return ResourceManager.GetString("SetOpticalUnitIdTitle", resourceCulture); }
        }

        public static string SetOrResetLampUsage {
            get { return ResourceManager.GetString("SetOrResetLampUsage", resourceCulture); }
        }

        public static string SetUvLampUsageTitle {
            get { return ResourceManager.GetString("SetUvLampUsageTitle", resourceCulture); }
        }

        public static string SetVisLampUsageTitle {
            get { return ResourceManager.GetString("SetVisLampUsageTitle", resourceCulture); }
        }

        public static string StatusAndStatistics {
            get { return ResourceManager.GetString("StatusAndStatistics", resourceCulture); }
        }

        public static string Straylight {
            get { return ResourceManager.GetString("Straylight", resourceCulture); }
        }

        public static string Summary {
            get { return ResourceManager.GetString("Summary", resourceCulture); }
        }

        public static string TestReferenceMaterial {
            get { return ResourceManager.GetString("TestReferenceMaterial", resourceCulture); }
        }

        public static string ToCollectSelectOpenFileFolder {
            get { return ResourceManager.GetString("ToCollectSelectOpenFileFolder", resourceCulture); }
        }

        public static string UnitFlashesWithBrakets {
            get { return ResourceManager.GetString("UnitFlashesWithBrakets", resourceCulture); }
        }

        public static string UnitHoursWithBrakets {
            get { return ResourceManager.GetString("UnitHoursWithBrakets", resourceCulture); }
        }

        public static string VisualChecksTitle {
            get { return ResourceManager.GetString("VisualChecksTitle", resourceCulture); }
        }

        public static string WavelengthAccuracy {
            get { return ResourceManager.GetString("WavelengthAccuracy", resourceCulture); }
        }

        public static string WavelengthCalibration {
            get { return ResourceManager.GetString("WavelengthCalibration", resourceCulture); }
        }
    }
}
