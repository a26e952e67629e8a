namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonBaseClassesText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CommonBaseClassesText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties.CommonBaseClassesText", typeof(CommonBaseClassesText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AfterCompletionPressFinish {
            get { return ResourceManager.GetString("AfterCompletionPressFinish", resourceCulture); }
        }

        public static string All {
            get { return ResourceManager.GetString("All", resourceCulture); }
        }

        public static string AmmCondTitle {
            get { return ResourceManager.GetString("AmmCondTitle", resourceCulture); }
        }

        public static string AmmPhRedoxIonTitle {
            get { return ResourceManager.GetString("AmmPhRedoxIonTitle", resourceCulture); }
        }

        public static string Auto {
            get { return ResourceManager.GetString("Auto", resourceCulture); }
        }

        public static string BaudRate115200 {
            get { return ResourceManager.GetString("BaudRate115200", resourceCulture); }
        }

        public static string BaudRate1200 {
            get { return ResourceManager.GetString("BaudRate1200", resourceCulture); }
        }

        public static string BaudRate125000 {
            get { return ResourceManager.GetString("BaudRate125000", resourceCulture); }
        }

        public static string BaudRate19200 {
            get { return ResourceManager.GetString("BaudRate19200", resourceCulture); }
        }

        public static string BaudRate2400 {
            get { return ResourceManager.GetString("BaudRate2400", resourceCulture); }
        }

        public static string BaudRate38400 {
            get { return ResourceManager.GetString("BaudRate38400", resourceCulture); }
        }

        public static string BaudRate4800 {
            get { return ResourceManager.GetString("BaudRate4800", resourceCulture); }
        }

        public static string BaudRate57600 {
            get { return ResourceManager.GetString("BaudRate57600", resourceCulture); }
        }

        public static string BaudRate9600 {
            get { return ResourceManager.GetString("BaudRate9600", resourceCulture); }
        }

        public static string BrowseAndSelectTheSoftwareFile {
            get { return ResourceManager.GetString("BrowseAndSelectTheSoftwareFile", resourceCulture); }
        }

        public static string BuretteTitle {
            get { return ResourceManager.GetString("BuretteTitle", resourceCulture); }
        }

        public static string Cancelled {
            get { return ResourceManager.GetString("Cancelled", resourceCulture); }
        }

        public static string CertificationWorkflowComplete {
            get { return ResourceManager.GetString("CertificationWorkflowComplete", resourceCulture); }
        }

        public static string CertifiedValueMustBeANumber {
            get { return ResourceManager.GetString("CertifiedValueMustBeANumber", resourceCulture); }
        }

        public static string CleaningTitle {
            get { return ResourceManager.GetString("CleaningTitle", resourceCulture); }
        }

        public static string ClickFinishToCloseActivity {
            get { return ResourceManager.GetString("ClickFinishToCloseActivity", resourceCulture); }
        }

        public static string ClickNextToDelete {
            get { return ResourceManager.GetString("ClickNextToDelete", resourceCulture); }
        }

        public static string ClickNextToEdit {
            get { return ResourceManager.GetString("ClickNextToEdit", resourceCulture); }
        }

        public static string ClickNextToExport {
            get { return ResourceManager.GetString("ClickNextToExport", resourceCulture); }
        }

        public static string ClickNextToImport {
            get { return ResourceManager.GetString("ClickNextToImport", resourceCulture); }
        }

        public static string ClickSaveAndCloseToSaveChanges {
            get { return ResourceManager.GetString("ClickSaveAndCloseToSaveChanges", resourceCulture); }
        }

        public static string ClickSaveAndCloseToSaveFile {
            get { return ResourceManager.GetString("ClickSaveAndCloseToSaveFile", resourceCulture); }
        }

        public static string Close {
            get { return ResourceManager.GetString("Close", resourceCulture); }
        }

        public static string CloseLidNotDetected {
            get { return ResourceManager.GetString("CloseLidNotDetected", resourceCulture); }
        }

        public static string Conductivity {
            get { return ResourceManager.GetString("Conductivity", resourceCulture); }
        }

        public static string Connected {
            get { return ResourceManager.GetString("Connected", resourceCulture); }
        }

        public static string CreateNew {
            get { return ResourceManager.GetString("CreateNew", resourceCulture); }
        }

        public static string CreateNewInstruction {
            get { return ResourceManager.GetString("CreateNewInstruction", resourceCulture); }
        }

        public static string Current0mA {
            get { return ResourceManager.GetString("Current0mA", resourceCulture); }
        }

        public static string Current100mA {
            get { return ResourceManager.GetString("Current100mA", resourceCulture); }
        }

        public static string Current10mA {
            get { return ResourceManager.GetString("Current10mA", resourceCulture); }
        }

        public static string Current1mA {
            get { return ResourceManager.GetString("Current1mA", resourceCulture); }
        }

        public static string Current200mA {
            get { return ResourceManager.GetString("Current200mA", resourceCulture); }
        }

        public static string Current300mA {
            get { return ResourceManager.GetString("Current300mA", resourceCulture); }
        }

        public static string Current400mA {
            get { return ResourceManager.GetString("Current400mA", resourceCulture); }
        }

        public static string Current50mA {
            get { return ResourceManager.GetString("Current50mA", resourceCulture); }
        }

        public static string Current5mA {
            get { return ResourceManager.GetString("Current5mA", resourceCulture); }
        }

        public static string DDriveTitle {
            get { return ResourceManager.GetString("DDriveTitle", resourceCulture); }
        }

        public static string DPumpTitle {
            get { return ResourceManager.GetString("DPumpTitle", resourceCulture); }
        }

        public static string DSensTitle {
            get { return ResourceManager.GetString("DSensTitle", resourceCulture); }
        }

        public static string DataBits7 {
            get { return ResourceManager.GetString("DataBits7", resourceCulture); }
        }

        public static string DataBits8 {
            get { return ResourceManager.GetString("DataBits8", resourceCulture); }
        }

        public static string DeleteFile {
            get { return ResourceManager.GetString("DeleteFile", resourceCulture); }
        }

        public static string DeleteOldFile {
            get { return ResourceManager.GetString("DeleteOldFile", resourceCulture); }
        }

        public static string DeleteOldFileMessage {
            get { return ResourceManager.GetString("DeleteOldFileMessage", resourceCulture); }
        }

        public static string DeleteSuccessful {
            get { return ResourceManager.GetString("DeleteSuccessful", resourceCulture); }
        }

        public static string DmmTitle {
            get { return ResourceManager.GetString("DmmTitle", resourceCulture); }
        }

        public static string DoNotLoadNextServiceDate {
            get { return ResourceManager.GetString("DoNotLoadNextServiceDate", resourceCulture); }
        }

        public static string DoSensorDesTitle {
            get { return ResourceManager.GetString("DoSensorDesTitle", resourceCulture); }
        }

        public static string DriveNotRecognized {
            get { return ResourceManager.GetString("DriveNotRecognized", resourceCulture); }
        }

        public static string EasyMixTitle {
            get { return ResourceManager.GetString("EasyMixTitle", resourceCulture); }
        }

        public static string Edit {
            get { return ResourceManager.GetString("Edit", resourceCulture); }
        }

        public static string EditFile {
            get { return ResourceManager.GetString("EditFile", resourceCulture); }
        }

        public static string EditFileInstruction {
            get { return ResourceManager.GetString("EditFileInstruction", resourceCulture); }
        }

        public static string Euv {
            get { return ResourceManager.GetString("Euv", resourceCulture); }
        }

        public static string EvaTitle {
            get { return ResourceManager.GetString("EvaTitle", resourceCulture); }
        }

        public static string Even {
            get { return ResourceManager.GetString("Even", resourceCulture); }
        }

        public static string Evis {
            get { return ResourceManager.GetString("Evis", resourceCulture); }
        }

        public static string ExportFile {
            get { return ResourceManager.GetString("ExportFile", resourceCulture); }
        }

        public static string Failed {
            get { return ResourceManager.GetString("Failed", resourceCulture); }
        }

        public static string FailedChecksumError {
            get { return ResourceManager.GetString("FailedChecksumError", resourceCulture); }
        }

        public static string FailedDMMCommunicationFailure {
            get { return ResourceManager.GetString("FailedDMMCommunicationFailure", resourceCulture); }
        }

        public static string FailedDataCorrupt {
            get { return ResourceManager.GetString("FailedDataCorrupt", resourceCulture); }
        }

        public static string FailedDataMismatch {
            get { return ResourceManager.GetString("FailedDataMismatch", resourceCulture); }
        }

        public static string FailedDeviceFailure {
            get { return ResourceManager.GetString("FailedDeviceFailure", resourceCulture); }
        }

        public static string FailedDeviceNotRecognized {
            get { return ResourceManager.GetString("FailedDeviceNotRecognized", resourceCulture); }
        }

        public static string FailedInstruction {
            get { return ResourceManager.GetString("FailedInstruction", resourceCulture); }
        }

        public static string FailedLowConductivity {
            get { return ResourceManager.GetString("FailedLowConductivity", resourceCulture); }
        }

        public static string FailedMeasurementFailure {
            get { return ResourceManager.GetString("FailedMeasurementFailure", resourceCulture); }
        }

        public static string FailedOutsideTolerance {
            get { return ResourceManager.GetString("FailedOutsideTolerance", resourceCulture); }
        }

        public static string FailedReadNotPossible {
            get { return ResourceManager.GetString("FailedReadNotPossible", resourceCulture); }
        }

        public static string FailedToDeleteFile {
            get { return ResourceManager.GetString("FailedToDeleteFile", resourceCulture); }
        }

        public static string FailedToExportFile {
            get { return ResourceManager.GetString("FailedToExportFile", resourceCulture); }
        }

        public static string FailedToLoad {
            get { return ResourceManager.GetString("FailedToLoad", resourceCulture); }
        }

        public static string FailedToReadFile {
            get { return ResourceManager.GetString("FailedToReadFile", resourceCulture); }
        }

        public static string FailedToSaveFile {
            get { return ResourceManager.GetString("FailedToSaveFile", resourceCulture); }
        }

        public static string FailedUnexpectedConnection {
            get { return ResourceManager.GetString("FailedUnexpectedConnection", resourceCulture); }
        }

        public static string FailedWriteNotPossible {
            get { return ResourceManager.GetString("FailedWriteNotPossible", resourceCulture); }
        }

        public static string FailedWrongDeviceDetected {
            get { return ResourceManager.GetString("FailedWrongDeviceDetected", resourceCulture); }
        }

        public static string FiftyPercent {
            get { return ResourceManager.GetString("FiftyPercent", resourceCulture); }
        }

        public static string FileCannotBeImported {
            get { return ResourceManager.GetString("FileCannotBeImported", resourceCulture); }
        }

        public static string FileNameChanged {
            get { return ResourceManager.GetString("FileNameChanged", resourceCulture); }
        }

        public static string Finish {
            get { return ResourceManager.GetString("Finish", resourceCulture); }
        }

        public static string FlowControlRtsCts {
            get { return ResourceManager.GetString("FlowControlRtsCts", resourceCulture); }
        }

        public static string FlowControlXonXoff {
            get { return ResourceManager.GetString("FlowControlXonXoff", resourceCulture); }
        }

        public static string FunctionalChecksTitle {
            get { return ResourceManager.GetString("FunctionalChecksTitle", resourceCulture); }
        }

        public static string GeneratorElectrodeTitle {
            get { return ResourceManager.GetString("GeneratorElectrodeTitle", resourceCulture); }
        }

        public static string GeneratorInterfaceTitle {
            get { return ResourceManager.GetString("GeneratorInterfaceTitle", resourceCulture); }
        }

        public static string HighImpedance {
            get { return ResourceManager.GetString("HighImpedance", resourceCulture); }
        }

        public static string HundredPercent {
            get { return ResourceManager.GetString("HundredPercent", resourceCulture); }
        }

        public static string Import {
            get { return ResourceManager.GetString("Import", resourceCulture); }
        }

        public static string ImportExportSuccessful {
            get { return ResourceManager.GetString("ImportExportSuccessful", resourceCulture); }
        }

        public static string ImportFIle {
            get { return ResourceManager.GetString("ImportFIle", resourceCulture); }
        }

        public static string KeepOldFile {
            get { return ResourceManager.GetString("KeepOldFile", resourceCulture); }
        }

        public static string LastServiceDate {
            get { return ResourceManager.GetString("LastServiceDate", resourceCulture); }
        }

        public static string LoadSerialNumberTitle {
            get { return ResourceManager.GetString("LoadSerialNumberTitle", resourceCulture); }
        }

        public static string Low {
            get { return ResourceManager.GetString("Low", resourceCulture); }
        }

        public static string Max {
            get { return ResourceManager.GetString("Max", resourceCulture); }
        }

        public static string Method1A {
            get { return ResourceManager.GetString("Method1A", resourceCulture); }
        }

        public static string Method2A {
            get { return ResourceManager.GetString("Method2A", resourceCulture); }
        }

        public static string MethodAlt {
            get { return ResourceManager.GetString("MethodAlt", resourceCulture); }
        }

        public static string Na {
            get { return ResourceManager.GetString("Na", resourceCulture); }
        }

        public static string NextServiceDate {
            get { return ResourceManager.GetString("NextServiceDate", resourceCulture); }
        }

        public static string NextServiceDateNotAfterLastServiceDate {
            get { return ResourceManager.GetString("NextServiceDateNotAfterLastServiceDate", resourceCulture); }
        }

        public static string NextServiceDateTooFarAhead {
            get { return ResourceManager.GetString("NextServiceDateTooFarAhead", resourceCulture); }
        }

        public static string NineFocusTitle {
            get { return ResourceManager.GetString("NineFocusTitle", resourceCulture); }
        }

        public static string NoImportFile {
            get { return ResourceManager.GetString("NoImportFile", resourceCulture); }
        }

        public static string None {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string NotConnected {
            get { return ResourceManager.GetString("NotConnected", resourceCulture); }
        }

        public static string NotReadable {
            get { return ResourceManager.GetString("NotReadable", resourceCulture); }
        }

        public static string NotTested {
            get { return ResourceManager.GetString("NotTested", resourceCulture); }
        }

        public static string Ntc30Kom {
            get { return ResourceManager.GetString("Ntc30Kom", resourceCulture); }
        }

        public static string Odd {
            get { return ResourceManager.GetString("Odd", resourceCulture); }
        }

        public static string OnlyLettersAndNumbers {
            get { return ResourceManager.GetString("OnlyLettersAndNumbers", resourceCulture); }
        }

        public static string Open {
            get { return ResourceManager.GetString("Open", resourceCulture); }
        }

        public static string OpenLidNotDetected {
            get { return ResourceManager.GetString("OpenLidNotDetected", resourceCulture); }
        }

        public static string OperationalChecksTitle {
            get { return ResourceManager.GetString("OperationalChecksTitle", resourceCulture); }
        }

        public static string PH {
            get { return ResourceManager.GetString("PH", resourceCulture); }
        }

        public static string Pass {
            get { return ResourceManager.GetString("Pass", resourceCulture); }
        }

        public static string Passed {
            get { return ResourceManager.GetString("Passed", resourceCulture); }
        }

        public static string PerformCertificationTitle {
            get { return ResourceManager.GetString("PerformCertificationTitle", resourceCulture); }
        }

        public static string PerformTheStepsBelow {
            get { return ResourceManager.GetString("PerformTheStepsBelow", resourceCulture); }
        }

        public static string PhotometricNoiseRmsLimit0A {
            get { return ResourceManager.GetString("PhotometricNoiseRmsLimit0A", resourceCulture); }
        }

        public static string PhotometricNoiseRmsLimit1A {
            get { return ResourceManager.GetString("PhotometricNoiseRmsLimit1A", resourceCulture); }
        }

        public static string PhotometricNoiseRmsLimit2A {
            get { return ResourceManager.GetString("PhotometricNoiseRmsLimit2A", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string PressureSensorTitle {
            get { return ResourceManager.GetString("PressureSensorTitle", resourceCulture); }
        }

        public static string Pt1000 {
            get { return ResourceManager.GetString("Pt1000", resourceCulture); }
        }

        public static string QrNotDetected {
            get { return ResourceManager.GetString("QrNotDetected", resourceCulture); }
        }

        public static string QrNotMatch {
            get { return ResourceManager.GetString("QrNotMatch", resourceCulture); }
        }

        public static string QrNotRecognized {
            get { return ResourceManager.GetString("QrNotRecognized", resourceCulture); }
        }

        public static string RS232 {
            get { return ResourceManager.GetString("RS232", resourceCulture); }
        }

        public static string ReadWriteNotPossible {
            get { return ResourceManager.GetString("ReadWriteNotPossible", resourceCulture); }
        }

        public static string ReferenceBurette {
            get { return ResourceManager.GetString("ReferenceBurette", resourceCulture); }
        }

        public static string SaveAndClose {
            get { return ResourceManager.GetString("SaveAndClose", resourceCulture); }
        }

        public static string SbDesCondTitle {
            get { return ResourceManager.GetString("SbDesCondTitle", resourceCulture); }
        }

        public static string SbDesPhRedoxTitle {
            get { return ResourceManager.GetString("SbDesPhRedoxTitle", resourceCulture); }
        }

        public static string SelectFileToDelete {
            get { return ResourceManager.GetString("SelectFileToDelete", resourceCulture); }
        }

        public static string SelectFileToEdit {
            get { return ResourceManager.GetString("SelectFileToEdit", resourceCulture); }
        }

        public static string SelectFileToExport {
            get { return ResourceManager.GetString("SelectFileToExport", resourceCulture); }
        }

        public static string SelectFileToImport {
            get { return ResourceManager.GetString("SelectFileToImport", resourceCulture); }
        }

        public static string SelectFunctionInstruction {
            get { return ResourceManager.GetString("SelectFunctionInstruction", resourceCulture); }
        }

        public static string SelectServiceToolInstruction {
            get { return ResourceManager.GetString("SelectServiceToolInstruction", resourceCulture); }
        }

        public static string SerialNumberInstruction {
            get { return ResourceManager.GetString("SerialNumberInstruction", resourceCulture); }
        }

        public static string ServiceDate {
            get { return ResourceManager.GetString("ServiceDate", resourceCulture); }
        }

        public static string Skipped {
            get { return ResourceManager.GetString("Skipped", resourceCulture); }
        }

        public static string SolventManagerTitle {
            get { return ResourceManager.GetString("SolventManagerTitle", resourceCulture); }
        }

        public static string SourceAndDestinationMustBeDifferent {
            get { return ResourceManager.GetString("SourceAndDestinationMustBeDifferent", resourceCulture); }
        }

        public static string StopBits1 {
            get { return ResourceManager.GetString("StopBits1", resourceCulture); }
        }

        public static string StopBits2 {
            get { return ResourceManager.GetString("StopBits2", resourceCulture); }
        }

        public static string TenPercent {
            get { return ResourceManager.GetString("TenPercent", resourceCulture); }
        }

        public static string TerminalTitle {
            get { return ResourceManager.GetString("TerminalTitle", resourceCulture); }
        }

        public static string USB {
            get { return ResourceManager.GetString("USB", resourceCulture); }
        }

        public static string UnitAbsorbance {
            get { return ResourceManager.GetString("UnitAbsorbance", resourceCulture); }
        }

        public static string UnitDegC {
            get { return ResourceManager.GetString("UnitDegC", resourceCulture); }
        }

        public static string UnitKOhm {
            get { return ResourceManager.GetString("UnitKOhm", resourceCulture); }
        }

        public static string UnitMOhm {
            get { return ResourceManager.GetString("UnitMOhm", resourceCulture); }
        }

        public static string UnitMbar {
            get { return ResourceManager.GetString("UnitMbar", resourceCulture); }
        }

        public static string UnitMl {
            get { return ResourceManager.GetString("UnitMl", resourceCulture); }
        }

        public static string UnitMm {
            get { return ResourceManager.GetString("UnitMm", resourceCulture); }
        }

        public static string UnitNm {
            get { return ResourceManager.GetString("UnitNm", resourceCulture); }
        }

        public static string UnitOhm {
            get { return ResourceManager.GetString("UnitOhm", resourceCulture); }
        }

        public static string UnitPercent {
            get { return ResourceManager.GetString("UnitPercent", resourceCulture); }
        }

        public static string UnitSeconds {
            get { return ResourceManager.GetString("UnitSeconds", resourceCulture); }
        }

        public static string UnplugTheInstrument {
            get { return ResourceManager.GetString("UnplugTheInstrument", resourceCulture); }
        }

        public static string WorkflowChecksumError {
            get { return ResourceManager.GetString("WorkflowChecksumError", resourceCulture); }
        }
    }
}
