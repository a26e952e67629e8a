namespace PRIRONOR.Lars3.WorkflowBase.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WorkflowBaseText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal WorkflowBaseText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.WorkflowBase.Properties.WorkflowBaseText", typeof(WorkflowBaseText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AllItemsAreInPlaceAndTestEquipmentIsRemoved {
            get { return ResourceManager.GetString("AllItemsAreInPlaceAndTestEquipmentIsRemoved", resourceCulture); }
        }

        public static string ArgumentExceptionDateMustBeInFuture {
            get { return ResourceManager.GetString("ArgumentExceptionDateMustBeInFuture", resourceCulture); }
        }

        public static string CalibrationDueDate {
            get { return ResourceManager.GetString("CalibrationDueDate", resourceCulture); }
        }

        public static string CertificateNo {
            get { return ResourceManager.GetString("CertificateNo", resourceCulture); }
        }

        public static string CertificateUserRightsError {
            get { return ResourceManager.GetString("CertificateUserRightsError", resourceCulture); }
        }

        public static string Check {
            get { return ResourceManager.GetString("Check", resourceCulture); }
        }

        public static string CleaningTask {
            get { return ResourceManager.GetString("CleaningTask", resourceCulture); }
        }

        public static string ClickFinishInstruction {
            get { return ResourceManager.GetString("ClickFinishInstruction", resourceCulture); }
        }

        public static string ClickNextToCreateTheReport {
            get { return ResourceManager.GetString("ClickNextToCreateTheReport", resourceCulture); }
        }

        public static string ClosingSteps {
            get { return ResourceManager.GetString("ClosingSteps", resourceCulture); }
        }

        public static string ClosingStepsInstruction {
            get { return ResourceManager.GetString("ClosingStepsInstruction", resourceCulture); }
        }

        public static string CompletePrintServiceReport {
            get { return ResourceManager.GetString("CompletePrintServiceReport", resourceCulture); }
        }

        public static string Continue {
            get { return ResourceManager.GetString("Continue", resourceCulture); }
        }

        public static string CreateSmartCheckReport {
            get { return ResourceManager.GetString("CreateSmartCheckReport", resourceCulture); }
        }

        public static string DateOfIssue {
            get { return ResourceManager.GetString("DateOfIssue", resourceCulture); }
        }

        public static string DefineNextStepsInstruction {
            get { return ResourceManager.GetString("DefineNextStepsInstruction", resourceCulture); }
        }

        public static string DefineNextStepsTitle {
            get { return ResourceManager.GetString("DefineNextStepsTitle", resourceCulture); }
        }

        public static string DeviceNotinDSMReportNotPossible {
            get { return ResourceManager.GetString("DeviceNotinDSMReportNotPossible", resourceCulture); }
        }

        public static string EndOfDocument {
            get { return ResourceManager.GetString("EndOfDocument", resourceCulture); }
        }

        public static string FinishInstruction {
            get { return ResourceManager.GetString("FinishInstruction", resourceCulture); }
        }

        public static string GoToDsmMyWorkToCreateThePdf {
            get { return ResourceManager.GetString("GoToDsmMyWorkToCreateThePdf", resourceCulture); }
        }

        public static string IfNextIsClicked {
            get { return ResourceManager.GetString("IfNextIsClicked", resourceCulture); }
        }

        public static string InformCustomerAboutAnyDeviations {
            get { return ResourceManager.GetString("InformCustomerAboutAnyDeviations", resourceCulture); }
        }

        public static string InformCustomerAboutTheWork {
            get { return ResourceManager.GetString("InformCustomerAboutTheWork", resourceCulture); }
        }

        public static string InstructionsTitle {
            get { return ResourceManager.GetString("InstructionsTitle", resourceCulture); }
        }

        public static string InvalidDate {
            get { return ResourceManager.GetString("InvalidDate", resourceCulture); }
        }

        public static string MakeSureDeviceIsCleanAndReadyToUse {
            get { return ResourceManager.GetString("MakeSureDeviceIsCleanAndReadyToUse", resourceCulture); }
        }

        public static string MakeSureServiceToolsArePrepared {
            get { return ResourceManager.GetString("MakeSureServiceToolsArePrepared", resourceCulture); }
        }

        public static string MakeSureWorkEnvironmentIsClean {
            get { return ResourceManager.GetString("MakeSureWorkEnvironmentIsClean", resourceCulture); }
        }

        public static string NAbig {
            get { return ResourceManager.GetString("NAbig", resourceCulture); }
        }

        public static string NextServiceDate {
            get { return ResourceManager.GetString("NextServiceDate", resourceCulture); }
        }

        public static string NextTestingDate {
            get { return ResourceManager.GetString("NextTestingDate", resourceCulture); }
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

        public static string PrepareWearAndSpareParts {
            get { return ResourceManager.GetString("PrepareWearAndSpareParts", resourceCulture); }
        }

        public static string Procedure {
            get { return ResourceManager.GetString("Procedure", resourceCulture); }
        }

        public static string ReferenceWeights {
            get { return ResourceManager.GetString("ReferenceWeights", resourceCulture); }
        }

        public static string RemarksTitle {
            get { return ResourceManager.GetString("RemarksTitle", resourceCulture); }
        }

        public static string ReportCreation {
            get { return ResourceManager.GetString("ReportCreation", resourceCulture); }
        }

        public static string ReportCreationFailed {
            get { return ResourceManager.GetString("ReportCreationFailed", resourceCulture); }
        }

        public static string ReportIsSuccessfullySendToDsmMyWork {
            get { return ResourceManager.GetString("ReportIsSuccessfullySendToDsmMyWork", resourceCulture); }
        }

        public static string Result {
            get { return ResourceManager.GetString("Result", resourceCulture); }
        }

        public static string Select {
            get { return ResourceManager.GetString("Select", resourceCulture); }
        }

        public static string SelectOption {
            get { return ResourceManager.GetString("SelectOption", resourceCulture); }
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

        public static string TalkToCustomerIfThereAreProblems {
            get { return ResourceManager.GetString("TalkToCustomerIfThereAreProblems", resourceCulture); }
        }

        public static string TalkToCustomerIfThereAreProblemsDuringFunctionalTests {
            get { return ResourceManager.GetString("TalkToCustomerIfThereAreProblemsDuringFunctionalTests", resourceCulture); }
        }

        public static string TestingDate {
            get { return ResourceManager.GetString("TestingDate", resourceCulture); }
        }

        public static string ViewMaintenanceSopDocument {
            get { return ResourceManager.GetString("ViewMaintenanceSopDocument", resourceCulture); }
        }

        public static string VisualChecksAndCleaning {
            get { return ResourceManager.GetString("VisualChecksAndCleaning", resourceCulture); }
        }

        public static string WeightSetNo {
            get { return ResourceManager.GetString("WeightSetNo", resourceCulture); }
        }
    }
}
