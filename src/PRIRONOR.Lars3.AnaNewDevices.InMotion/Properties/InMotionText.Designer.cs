namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class InMotionText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal InMotionText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties.InMotionText", typeof(InMotionText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AdjustTheRackAccordinglyTheDocument {
            get { return ResourceManager.GetString("AdjustTheRackAccordinglyTheDocument", resourceCulture); }
        }

        public static string AdjustTheRackAndArmsAccordinglyTheDocument {
            get { return ResourceManager.GetString("AdjustTheRackAndArmsAccordinglyTheDocument", resourceCulture); }
        }

        public static string AdjustTheRinsingStationPositionAccordinglyTheDocument {
            get { return ResourceManager.GetString("AdjustTheRinsingStationPositionAccordinglyTheDocument", resourceCulture); }
        }

        public static string AdjustTheRotatingPositionAccordinglyTheDocument {
            get { return ResourceManager.GetString("AdjustTheRotatingPositionAccordinglyTheDocument", resourceCulture); }
        }

        public static string AdjustmentsTitle {
            get { return ResourceManager.GetString("AdjustmentsTitle", resourceCulture); }
        }

        public static string Arm {
            get { return ResourceManager.GetString("Arm", resourceCulture); }
        }

        public static string ArmATest {
            get { return ResourceManager.GetString("ArmATest", resourceCulture); }
        }

        public static string ArmATestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("ArmATestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string ArmBTest {
            get { return ResourceManager.GetString("ArmBTest", resourceCulture); }
        }

        public static string ArmBTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("ArmBTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string ArmRackAdjustmentTitle {
            get { return ResourceManager.GetString("ArmRackAdjustmentTitle", resourceCulture); }
        }

        public static string BarcodeInterfaceIWorksProperly {
            get { return ResourceManager.GetString("BarcodeInterfaceIWorksProperly", resourceCulture); }
        }

        public static string BarcodeTest {
            get { return ResourceManager.GetString("BarcodeTest", resourceCulture); }
        }

        public static string BarcodeTestInner {
            get { return ResourceManager.GetString("BarcodeTestInner", resourceCulture); }
        }

        public static string BarcodeTestInnerResult {
            get { return ResourceManager.GetString("BarcodeTestInnerResult", resourceCulture); }
        }

        public static string BarcodeTestInstruction {
            get { return ResourceManager.GetString("BarcodeTestInstruction", resourceCulture); }
        }

        public static string BarcodeTestOuter {
            get { return ResourceManager.GetString("BarcodeTestOuter", resourceCulture); }
        }

        public static string BarcodeTestOuterResult {
            get { return ResourceManager.GetString("BarcodeTestOuterResult", resourceCulture); }
        }

        public static string BasicTestsTitle {
            get { return ResourceManager.GetString("BasicTestsTitle", resourceCulture); }
        }

        public static string BeakerDetectionTestTowerA {
            get { return ResourceManager.GetString("BeakerDetectionTestTowerA", resourceCulture); }
        }

        public static string BeakerDetectionTestTowerAResultReturned {
            get { return ResourceManager.GetString("BeakerDetectionTestTowerAResultReturned", resourceCulture); }
        }

        public static string BeakerDetectionTestTowerB {
            get { return ResourceManager.GetString("BeakerDetectionTestTowerB", resourceCulture); }
        }

        public static string BeakerDetectionTestTowerBResultReturned {
            get { return ResourceManager.GetString("BeakerDetectionTestTowerBResultReturned", resourceCulture); }
        }

        public static string BeakerHeight {
            get { return ResourceManager.GetString("BeakerHeight", resourceCulture); }
        }

        public static string BeakerHeightMustBeBetween {
            get { return ResourceManager.GetString("BeakerHeightMustBeBetween", resourceCulture); }
        }

        public static string BuildUpPressure {
            get { return ResourceManager.GetString("BuildUpPressure", resourceCulture); }
        }

        public static string CancellingTest {
            get { return ResourceManager.GetString("CancellingTest", resourceCulture); }
        }

        public static string CannotBeEmptyOrHaveADecimalPlace {
            get { return ResourceManager.GetString("CannotBeEmptyOrHaveADecimalPlace", resourceCulture); }
        }

        public static string ChangeTheVial {
            get { return ResourceManager.GetString("ChangeTheVial", resourceCulture); }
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

        public static string CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string CheckIfYouCanNotifyTheTubeHeatingUp {
            get { return ResourceManager.GetString("CheckIfYouCanNotifyTheTubeHeatingUp", resourceCulture); }
        }

        public static string CheckIfYouCanNotifyTheTubeHeatingUpShort {
            get { return ResourceManager.GetString("CheckIfYouCanNotifyTheTubeHeatingUpShort", resourceCulture); }
        }

        public static string CheckIfYouCanNotifyTheValveActivationSound {
            get { return ResourceManager.GetString("CheckIfYouCanNotifyTheValveActivationSound", resourceCulture); }
        }

        public static string CheckWhetherIsFanIsActivated {
            get { return ResourceManager.GetString("CheckWhetherIsFanIsActivated", resourceCulture); }
        }

        public static string ChecklistsMenuGroup {
            get { return ResourceManager.GetString("ChecklistsMenuGroup", resourceCulture); }
        }

        public static string CklickNextAndTriggerA {
            get { return ResourceManager.GetString("CklickNextAndTriggerA", resourceCulture); }
        }

        public static string CklickNextAndTriggerB {
            get { return ResourceManager.GetString("CklickNextAndTriggerB", resourceCulture); }
        }

        public static string CleanAllCables {
            get { return ResourceManager.GetString("CleanAllCables", resourceCulture); }
        }

        public static string CleanCompleteHousing {
            get { return ResourceManager.GetString("CleanCompleteHousing", resourceCulture); }
        }

        public static string CleanDryingUnit {
            get { return ResourceManager.GetString("CleanDryingUnit", resourceCulture); }
        }

        public static string CleanNeedleUnit {
            get { return ResourceManager.GetString("CleanNeedleUnit", resourceCulture); }
        }

        public static string CleanOvenVialCompartment {
            get { return ResourceManager.GetString("CleanOvenVialCompartment", resourceCulture); }
        }

        public static string CleanPeripheralsIncludingTubes {
            get { return ResourceManager.GetString("CleanPeripheralsIncludingTubes", resourceCulture); }
        }

        public static string CleanPowerButtonAndStatusLed {
            get { return ResourceManager.GetString("CleanPowerButtonAndStatusLed", resourceCulture); }
        }

        public static string CleanProtectiveCover {
            get { return ResourceManager.GetString("CleanProtectiveCover", resourceCulture); }
        }

        public static string CleanRinsingStation {
            get { return ResourceManager.GetString("CleanRinsingStation", resourceCulture); }
        }

        public static string CleanSampleRack {
            get { return ResourceManager.GetString("CleanSampleRack", resourceCulture); }
        }

        public static string CleanSamplingPosition {
            get { return ResourceManager.GetString("CleanSamplingPosition", resourceCulture); }
        }

        public static string CleanTitrationHead {
            get { return ResourceManager.GetString("CleanTitrationHead", resourceCulture); }
        }

        public static string ClickAnyControlToContinue {
            get { return ResourceManager.GetString("ClickAnyControlToContinue", resourceCulture); }
        }

        public static string ClickCheckAdjustment {
            get { return ResourceManager.GetString("ClickCheckAdjustment", resourceCulture); }
        }

        public static string ClickFinishToEndTheTask {
            get { return ResourceManager.GetString("ClickFinishToEndTheTask", resourceCulture); }
        }

        public static string ClickFinishToFinishTheAdjustment {
            get { return ResourceManager.GetString("ClickFinishToFinishTheAdjustment", resourceCulture); }
        }

        public static string ClickFinishToLoad {
            get { return ResourceManager.GetString("ClickFinishToLoad", resourceCulture); }
        }

        public static string ClickFinishToLoadTheAdjustment {
            get { return ResourceManager.GetString("ClickFinishToLoadTheAdjustment", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ClickNextToContinue {
            get { return ResourceManager.GetString("ClickNextToContinue", resourceCulture); }
        }

        public static string ClickNextToLoadTheAdjustment {
            get { return ResourceManager.GetString("ClickNextToLoadTheAdjustment", resourceCulture); }
        }

        public static string ClickNextToSaveTheAdjustment {
            get { return ResourceManager.GetString("ClickNextToSaveTheAdjustment", resourceCulture); }
        }

        public static string ClickNextToStartTheAdjustment {
            get { return ResourceManager.GetString("ClickNextToStartTheAdjustment", resourceCulture); }
        }

        public static string ClickNextToStartTheTest {
            get { return ResourceManager.GetString("ClickNextToStartTheTest", resourceCulture); }
        }

        public static string ClickRepeatToRepeatTheTask {
            get { return ResourceManager.GetString("ClickRepeatToRepeatTheTask", resourceCulture); }
        }

        public static string ClickResetMechanicsToContinue {
            get { return ResourceManager.GetString("ClickResetMechanicsToContinue", resourceCulture); }
        }

        public static string ClickTheStartButton {
            get { return ResourceManager.GetString("ClickTheStartButton", resourceCulture); }
        }

        public static string ClickTheTestButton {
            get { return ResourceManager.GetString("ClickTheTestButton", resourceCulture); }
        }

        public static string ClickTheTestStartButton {
            get { return ResourceManager.GetString("ClickTheTestStartButton", resourceCulture); }
        }

        public static string ClosingStepsTitle {
            get { return ResourceManager.GetString("ClosingStepsTitle", resourceCulture); }
        }

        public static string Code {
            get { return ResourceManager.GetString("Code", resourceCulture); }
        }

        public static string Comments {
            get { return ResourceManager.GetString("Comments", resourceCulture); }
        }

        public static string ConnectBothUsbSticks {
            get { return ResourceManager.GetString("ConnectBothUsbSticks", resourceCulture); }
        }

        public static string ConnectServiceBoxBarcode {
            get { return ResourceManager.GetString("ConnectServiceBoxBarcode", resourceCulture); }
        }

        public static string ConnectServiceBoxSmartSample {
            get { return ResourceManager.GetString("ConnectServiceBoxSmartSample", resourceCulture); }
        }

        public static string ConnectServiceTestBoxToCoverUp {
            get { return ResourceManager.GetString("ConnectServiceTestBoxToCoverUp", resourceCulture); }
        }

        public static string ConnectServiceTestBoxToPump {
            get { return ResourceManager.GetString("ConnectServiceTestBoxToPump", resourceCulture); }
        }

        public static string ConnectServiceTestBoxToStirrer {
            get { return ResourceManager.GetString("ConnectServiceTestBoxToStirrer", resourceCulture); }
        }

        public static string CoverUp1Test {
            get { return ResourceManager.GetString("CoverUp1Test", resourceCulture); }
        }

        public static string CoverUp1TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("CoverUp1TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string CoverUp2Test {
            get { return ResourceManager.GetString("CoverUp2Test", resourceCulture); }
        }

        public static string CoverUp2TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("CoverUp2TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string CoverUp3Test {
            get { return ResourceManager.GetString("CoverUp3Test", resourceCulture); }
        }

        public static string CoverUp3TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("CoverUp3TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string CoverUp4Test {
            get { return ResourceManager.GetString("CoverUp4Test", resourceCulture); }
        }

        public static string CoverUp4TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("CoverUp4TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string CoverUpTestTitle {
            get { return ResourceManager.GetString("CoverUpTestTitle", resourceCulture); }
        }

        public static string CreateReportTitle {
            get { return ResourceManager.GetString("CreateReportTitle", resourceCulture); }
        }

        public static string CriterionTolerance {
            get { return ResourceManager.GetString("CriterionTolerance", resourceCulture); }
        }

        public static string Detail {
            get { return ResourceManager.GetString("Detail", resourceCulture); }
        }

        public static string Detected {
            get { return ResourceManager.GetString("Detected", resourceCulture); }
        }

        public static string Device {
            get { return ResourceManager.GetString("Device", resourceCulture); }
        }

        public static string DeviceErrorStatus {
            get { return ResourceManager.GetString("DeviceErrorStatus", resourceCulture); }
        }

        public static string DeviceName {
            get { return ResourceManager.GetString("DeviceName", resourceCulture); }
        }

        public static string DeviceType {
            get { return ResourceManager.GetString("DeviceType", resourceCulture); }
        }

        public static string DiagnosticsTitle {
            get { return ResourceManager.GetString("DiagnosticsTitle", resourceCulture); }
        }

        public static string DoYouReallyWantToResetTheArmRackAdjustment {
            get { return ResourceManager.GetString("DoYouReallyWantToResetTheArmRackAdjustment", resourceCulture); }
        }

        public static string DoYouReallyWantToResetTheRinsingStationAdjustment {
            get { return ResourceManager.GetString("DoYouReallyWantToResetTheRinsingStationAdjustment", resourceCulture); }
        }

        public static string DoYouReallyWantToResetTheRotationAdjustment {
            get { return ResourceManager.GetString("DoYouReallyWantToResetTheRotationAdjustment", resourceCulture); }
        }

        public static string DoYouReallyWantToResetTheStatistics {
            get { return ResourceManager.GetString("DoYouReallyWantToResetTheStatistics", resourceCulture); }
        }

        public static string DoYouReallyWantToResetTheTowerAdjustment {
            get { return ResourceManager.GetString("DoYouReallyWantToResetTheTowerAdjustment", resourceCulture); }
        }

        public static string Done {
            get { return ResourceManager.GetString("Done", resourceCulture); }
        }

        public static string DryPumpCheck {
            get { return ResourceManager.GetString("DryPumpCheck", resourceCulture); }
        }

        public static string DryValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("DryValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string ElectroMagnetOff {
            get { return ResourceManager.GetString("ElectroMagnetOff", resourceCulture); }
        }

        public static string ElectroMagnetOn {
            get { return ResourceManager.GetString("ElectroMagnetOn", resourceCulture); }
        }

        public static string EnsureCleaningServicePrepared {
            get { return ResourceManager.GetString("EnsureCleaningServicePrepared", resourceCulture); }
        }

        public static string EnsureInstrumentInstalled {
            get { return ResourceManager.GetString("EnsureInstrumentInstalled", resourceCulture); }
        }

        public static string FieldCannotBeEmpty {
            get { return ResourceManager.GetString("FieldCannotBeEmpty", resourceCulture); }
        }

        public static string Fifty {
            get { return ResourceManager.GetString("Fifty", resourceCulture); }
        }

        public static string FillPumpCheck {
            get { return ResourceManager.GetString("FillPumpCheck", resourceCulture); }
        }

        public static string FillPumpTest {
            get { return ResourceManager.GetString("FillPumpTest", resourceCulture); }
        }

        public static string FillPumpTestIsRunning {
            get { return ResourceManager.GetString("FillPumpTestIsRunning", resourceCulture); }
        }

        public static string FillPumpTestResultIs {
            get { return ResourceManager.GetString("FillPumpTestResultIs", resourceCulture); }
        }

        public static string FinalPressure {
            get { return ResourceManager.GetString("FinalPressure", resourceCulture); }
        }

        public static string FunctionalTestTitle {
            get { return ResourceManager.GetString("FunctionalTestTitle", resourceCulture); }
        }

        public static string FunctionalTestsProcedureText {
            get { return ResourceManager.GetString("FunctionalTestsProcedureText", resourceCulture); }
        }

        public static string FunctionalTestsReportTitle {
            get { return ResourceManager.GetString("FunctionalTestsReportTitle", resourceCulture); }
        }

        public static string GasFlowAdjustmentTitle {
            get { return ResourceManager.GetString("GasFlowAdjustmentTitle", resourceCulture); }
        }

        public static string GasFlowMustBeBetween {
            get { return ResourceManager.GetString("GasFlowMustBeBetween", resourceCulture); }
        }

        public static string Hundred {
            get { return ResourceManager.GetString("Hundred", resourceCulture); }
        }

        public static string HwVersion {
            get { return ResourceManager.GetString("HwVersion", resourceCulture); }
        }

        public static string INNER {
            get { return ResourceManager.GetString("INNER", resourceCulture); }
        }

        public static string InMotionCleaningInstruction {
            get { return ResourceManager.GetString("InMotionCleaningInstruction", resourceCulture); }
        }

        public static string IncreaseAttention {
            get { return ResourceManager.GetString("IncreaseAttention", resourceCulture); }
        }

        public static string InformTheCustomer {
            get { return ResourceManager.GetString("InformTheCustomer", resourceCulture); }
        }

        public static string InitialPressure {
            get { return ResourceManager.GetString("InitialPressure", resourceCulture); }
        }

        public static string InputMustBeANumber {
            get { return ResourceManager.GetString("InputMustBeANumber", resourceCulture); }
        }

        public static string InspectDryingUnit {
            get { return ResourceManager.GetString("InspectDryingUnit", resourceCulture); }
        }

        public static string InspectHousingArm {
            get { return ResourceManager.GetString("InspectHousingArm", resourceCulture); }
        }

        public static string InspectHousingBase {
            get { return ResourceManager.GetString("InspectHousingBase", resourceCulture); }
        }

        public static string InspectHousingTower {
            get { return ResourceManager.GetString("InspectHousingTower", resourceCulture); }
        }

        public static string InspectNeedleUnit {
            get { return ResourceManager.GetString("InspectNeedleUnit", resourceCulture); }
        }

        public static string InspectOvenVialCompartment {
            get { return ResourceManager.GetString("InspectOvenVialCompartment", resourceCulture); }
        }

        public static string InspectPeripheralsWithTubes {
            get { return ResourceManager.GetString("InspectPeripheralsWithTubes", resourceCulture); }
        }

        public static string InspectPowerButton {
            get { return ResourceManager.GetString("InspectPowerButton", resourceCulture); }
        }

        public static string InspectPowerCable {
            get { return ResourceManager.GetString("InspectPowerCable", resourceCulture); }
        }

        public static string InspectPowerSocket {
            get { return ResourceManager.GetString("InspectPowerSocket", resourceCulture); }
        }

        public static string InspectProtectiveCover {
            get { return ResourceManager.GetString("InspectProtectiveCover", resourceCulture); }
        }

        public static string InspectRinsingStation {
            get { return ResourceManager.GetString("InspectRinsingStation", resourceCulture); }
        }

        public static string InspectRubberFeet {
            get { return ResourceManager.GetString("InspectRubberFeet", resourceCulture); }
        }

        public static string InspectSampleRack {
            get { return ResourceManager.GetString("InspectSampleRack", resourceCulture); }
        }

        public static string InspectSamplingPosition {
            get { return ResourceManager.GetString("InspectSamplingPosition", resourceCulture); }
        }

        public static string InspectStatusLed {
            get { return ResourceManager.GetString("InspectStatusLed", resourceCulture); }
        }

        public static string InspectTightScrews {
            get { return ResourceManager.GetString("InspectTightScrews", resourceCulture); }
        }

        public static string InspectTitrationHead {
            get { return ResourceManager.GetString("InspectTitrationHead", resourceCulture); }
        }

        public static string InspectUsbCable {
            get { return ResourceManager.GetString("InspectUsbCable", resourceCulture); }
        }

        public static string InspectVialSeal {
            get { return ResourceManager.GetString("InspectVialSeal", resourceCulture); }
        }

        public static string InspectionCleaningAndPartsTitle {
            get { return ResourceManager.GetString("InspectionCleaningAndPartsTitle", resourceCulture); }
        }

        public static string InstrumentInfo {
            get { return ResourceManager.GetString("InstrumentInfo", resourceCulture); }
        }

        public static string InstrumentOverall {
            get { return ResourceManager.GetString("InstrumentOverall", resourceCulture); }
        }

        public static string IsTheActualGasFlowInTolerance {
            get { return ResourceManager.GetString("IsTheActualGasFlowInTolerance", resourceCulture); }
        }

        public static string IsTheActualOvenTemperatureInTolerance {
            get { return ResourceManager.GetString("IsTheActualOvenTemperatureInTolerance", resourceCulture); }
        }

        public static string IsTheLastPositionCentered {
            get { return ResourceManager.GetString("IsTheLastPositionCentered", resourceCulture); }
        }

        public static string IsTheOppositePositionCentered {
            get { return ResourceManager.GetString("IsTheOppositePositionCentered", resourceCulture); }
        }

        public static string IsTheRackTurningWithoutProblems {
            get { return ResourceManager.GetString("IsTheRackTurningWithoutProblems", resourceCulture); }
        }

        public static string ItsNotPossibleToContinue {
            get { return ResourceManager.GetString("ItsNotPossibleToContinue", resourceCulture); }
        }

        public static string KfSpecificTestsManualTitle {
            get { return ResourceManager.GetString("KfSpecificTestsManualTitle", resourceCulture); }
        }

        public static string LastPositionTestResult {
            get { return ResourceManager.GetString("LastPositionTestResult", resourceCulture); }
        }

        public static string LeakagePressureTestResultIs {
            get { return ResourceManager.GetString("LeakagePressureTestResultIs", resourceCulture); }
        }

        public static string LedIndicatorAndBuzzerCriterion {
            get { return ResourceManager.GetString("LedIndicatorAndBuzzerCriterion", resourceCulture); }
        }

        public static string LedStatusTest {
            get { return ResourceManager.GetString("LedStatusTest", resourceCulture); }
        }

        public static string Lift {
            get { return ResourceManager.GetString("Lift", resourceCulture); }
        }

        public static string LiftMagnetOff {
            get { return ResourceManager.GetString("LiftMagnetOff", resourceCulture); }
        }

        public static string LiftMagnetOn {
            get { return ResourceManager.GetString("LiftMagnetOn", resourceCulture); }
        }

        public static string LowerSlot {
            get { return ResourceManager.GetString("LowerSlot", resourceCulture); }
        }

        public static string MainDevices {
            get { return ResourceManager.GetString("MainDevices", resourceCulture); }
        }

        public static string MaintenanceProcedureText {
            get { return ResourceManager.GetString("MaintenanceProcedureText", resourceCulture); }
        }

        public static string MaintenanceReportTitle {
            get { return ResourceManager.GetString("MaintenanceReportTitle", resourceCulture); }
        }

        public static string MaintenanceTitle {
            get { return ResourceManager.GetString("MaintenanceTitle", resourceCulture); }
        }

        public static string MakeSureThatAllTubesAreConnectedCorrectly {
            get { return ResourceManager.GetString("MakeSureThatAllTubesAreConnectedCorrectly", resourceCulture); }
        }

        public static string ManualPumpTestInstruction {
            get { return ResourceManager.GetString("ManualPumpTestInstruction", resourceCulture); }
        }

        public static string ManualStirrerTestInstruction {
            get { return ResourceManager.GetString("ManualStirrerTestInstruction", resourceCulture); }
        }

        public static string ManualValveTestInstruction {
            get { return ResourceManager.GetString("ManualValveTestInstruction", resourceCulture); }
        }

        public static string MaxLimit {
            get { return ResourceManager.GetString("MaxLimit", resourceCulture); }
        }

        public static string MaxValueIs100 {
            get { return ResourceManager.GetString("MaxValueIs100", resourceCulture); }
        }

        public static string MeasuredValue {
            get { return ResourceManager.GetString("MeasuredValue", resourceCulture); }
        }

        public static string MechanicalManualTestTitle {
            get { return ResourceManager.GetString("MechanicalManualTestTitle", resourceCulture); }
        }

        public static string MechanicsTestsTitle {
            get { return ResourceManager.GetString("MechanicsTestsTitle", resourceCulture); }
        }

        public static string Message {
            get { return ResourceManager.GetString("Message", resourceCulture); }
        }

        public static string MessageFromDevice {
            get { return ResourceManager.GetString("MessageFromDevice", resourceCulture); }
        }

        public static string MilliAmpereUnit {
            get { return ResourceManager.GetString("MilliAmpereUnit", resourceCulture); }
        }

        public static string MinLimit {
            get { return ResourceManager.GetString("MinLimit", resourceCulture); }
        }

        public static string Missing {
            get { return ResourceManager.GetString("Missing", resourceCulture); }
        }

        public static string MmUnitNoBrackets {
            get { return ResourceManager.GetString("MmUnitNoBrackets", resourceCulture); }
        }

        public static string Moving {
            get { return ResourceManager.GetString("Moving", resourceCulture); }
        }

        public static string MustBe10Characters {
            get { return ResourceManager.GetString("MustBe10Characters", resourceCulture); }
        }

        public static string Name {
            get { return ResourceManager.GetString("Name", resourceCulture); }
        }

        public static string NotPossibleToReadTheInformations {
            get { return ResourceManager.GetString("NotPossibleToReadTheInformations", resourceCulture); }
        }

        public static string OUTER {
            get { return ResourceManager.GetString("OUTER", resourceCulture); }
        }

        public static string OfTowerA {
            get { return ResourceManager.GetString("OfTowerA", resourceCulture); }
        }

        public static string OfTowerB {
            get { return ResourceManager.GetString("OfTowerB", resourceCulture); }
        }

        public static string One {
            get { return ResourceManager.GetString("One", resourceCulture); }
        }

        public static string OnlyLettersAndNumbersPlus {
            get { return ResourceManager.GetString("OnlyLettersAndNumbersPlus", resourceCulture); }
        }

        public static string OperatingCycles {
            get { return ResourceManager.GetString("OperatingCycles", resourceCulture); }
        }

        public static string OperatingHours {
            get { return ResourceManager.GetString("OperatingHours", resourceCulture); }
        }

        public static string OppositePositionTestResult {
            get { return ResourceManager.GetString("OppositePositionTestResult", resourceCulture); }
        }

        public static string Optional {
            get { return ResourceManager.GetString("Optional", resourceCulture); }
        }

        public static string OptionalDevices {
            get { return ResourceManager.GetString("OptionalDevices", resourceCulture); }
        }

        public static string OptionsTestsTitle {
            get { return ResourceManager.GetString("OptionsTestsTitle", resourceCulture); }
        }

        public static string OvenTemperatureMustBeBetween {
            get { return ResourceManager.GetString("OvenTemperatureMustBeBetween", resourceCulture); }
        }

        public static string Parameter {
            get { return ResourceManager.GetString("Parameter", resourceCulture); }
        }

        public static string Passed {
            get { return ResourceManager.GetString("Passed", resourceCulture); }
        }

        public static string PassedFailed {
            get { return ResourceManager.GetString("PassedFailed", resourceCulture); }
        }

        public static string PlaceAVialWithACap {
            get { return ResourceManager.GetString("PlaceAVialWithACap", resourceCulture); }
        }

        public static string PlaceTheBeakerAtThePosition {
            get { return ResourceManager.GetString("PlaceTheBeakerAtThePosition", resourceCulture); }
        }

        public static string PlaceTwoBeakersAtThePositions {
            get { return ResourceManager.GetString("PlaceTwoBeakersAtThePositions", resourceCulture); }
        }

        public static string PleaseMountTheRack {
            get { return ResourceManager.GetString("PleaseMountTheRack", resourceCulture); }
        }

        public static string PleaseRemoveTheRack {
            get { return ResourceManager.GetString("PleaseRemoveTheRack", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string PlusMinus3Grad {
            get { return ResourceManager.GetString("PlusMinus3Grad", resourceCulture); }
        }

        public static string PlusMinus5MlMin {
            get { return ResourceManager.GetString("PlusMinus5MlMin", resourceCulture); }
        }

        public static string PowerSupplyCurrent {
            get { return ResourceManager.GetString("PowerSupplyCurrent", resourceCulture); }
        }

        public static string PowerSupplyTest {
            get { return ResourceManager.GetString("PowerSupplyTest", resourceCulture); }
        }

        public static string PowerSupplyTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("PowerSupplyTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string PowerSupplyVoltage {
            get { return ResourceManager.GetString("PowerSupplyVoltage", resourceCulture); }
        }

        public static string PrepareServiceTools {
            get { return ResourceManager.GetString("PrepareServiceTools", resourceCulture); }
        }

        public static string PrepareWearParts {
            get { return ResourceManager.GetString("PrepareWearParts", resourceCulture); }
        }

        public static string PreparingTheAdjustment {
            get { return ResourceManager.GetString("PreparingTheAdjustment", resourceCulture); }
        }

        public static string PressCloseToDeactivateTheDevice {
            get { return ResourceManager.GetString("PressCloseToDeactivateTheDevice", resourceCulture); }
        }

        public static string PressStopToDeactivateTheDevice {
            get { return ResourceManager.GetString("PressStopToDeactivateTheDevice", resourceCulture); }
        }

        public static string PressureLeakage {
            get { return ResourceManager.GetString("PressureLeakage", resourceCulture); }
        }

        public static string PressureLeakageTest {
            get { return ResourceManager.GetString("PressureLeakageTest", resourceCulture); }
        }

        public static string PressureLeakageTestIsRunning {
            get { return ResourceManager.GetString("PressureLeakageTestIsRunning", resourceCulture); }
        }

        public static string PreventiveMaintenanceTitle {
            get { return ResourceManager.GetString("PreventiveMaintenanceTitle", resourceCulture); }
        }

        public static string Pump1CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump1CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump1Test {
            get { return ResourceManager.GetString("Pump1Test", resourceCulture); }
        }

        public static string Pump1TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump1TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Pump2CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump2CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump2Test {
            get { return ResourceManager.GetString("Pump2Test", resourceCulture); }
        }

        public static string Pump2TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump2TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Pump3CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump3CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump3Test {
            get { return ResourceManager.GetString("Pump3Test", resourceCulture); }
        }

        public static string Pump3TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump3TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Pump4CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump4CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump4Test {
            get { return ResourceManager.GetString("Pump4Test", resourceCulture); }
        }

        public static string Pump4TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump4TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Pump5CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump5CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump5Test {
            get { return ResourceManager.GetString("Pump5Test", resourceCulture); }
        }

        public static string Pump5TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump5TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Pump6CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Pump6CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Pump6Test {
            get { return ResourceManager.GetString("Pump6Test", resourceCulture); }
        }

        public static string Pump6TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Pump6TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string PumpA {
            get { return ResourceManager.GetString("PumpA", resourceCulture); }
        }

        public static string PumpB {
            get { return ResourceManager.GetString("PumpB", resourceCulture); }
        }

        public static string PumpModel {
            get { return ResourceManager.GetString("PumpModel", resourceCulture); }
        }

        public static string PumpTestTitle {
            get { return ResourceManager.GetString("PumpTestTitle", resourceCulture); }
        }

        public static string PumpTestTitleManual {
            get { return ResourceManager.GetString("PumpTestTitleManual", resourceCulture); }
        }

        public static string PxManualValveTestsTitle {
            get { return ResourceManager.GetString("PxManualValveTestsTitle", resourceCulture); }
        }

        public static string PxPressureLeakageTestsTitle {
            get { return ResourceManager.GetString("PxPressureLeakageTestsTitle", resourceCulture); }
        }

        public static string PxPumpsManualTestTitle {
            get { return ResourceManager.GetString("PxPumpsManualTestTitle", resourceCulture); }
        }

        public static string Rack {
            get { return ResourceManager.GetString("Rack", resourceCulture); }
        }

        public static string RackDetectionTestResult {
            get { return ResourceManager.GetString("RackDetectionTestResult", resourceCulture); }
        }

        public static string RackDetectionTitle {
            get { return ResourceManager.GetString("RackDetectionTitle", resourceCulture); }
        }

        public static string RackIsTurning {
            get { return ResourceManager.GetString("RackIsTurning", resourceCulture); }
        }

        public static string RackRows {
            get { return ResourceManager.GetString("RackRows", resourceCulture); }
        }

        public static string RackTest {
            get { return ResourceManager.GetString("RackTest", resourceCulture); }
        }

        public static string RackTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("RackTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string RackTowerAdjustmentPreparation {
            get { return ResourceManager.GetString("RackTowerAdjustmentPreparation", resourceCulture); }
        }

        public static string RackType {
            get { return ResourceManager.GetString("RackType", resourceCulture); }
        }

        public static string RawData {
            get { return ResourceManager.GetString("RawData", resourceCulture); }
        }

        public static string RebuildPressure {
            get { return ResourceManager.GetString("RebuildPressure", resourceCulture); }
        }

        public static string ReleasedPressure {
            get { return ResourceManager.GetString("ReleasedPressure", resourceCulture); }
        }

        public static string ReleasedPressureSampleValveOne {
            get { return ResourceManager.GetString("ReleasedPressureSampleValveOne", resourceCulture); }
        }

        public static string ReleasedPressureSampleValveTwo {
            get { return ResourceManager.GetString("ReleasedPressureSampleValveTwo", resourceCulture); }
        }

        public static string RemoveTheSafetyCover {
            get { return ResourceManager.GetString("RemoveTheSafetyCover", resourceCulture); }
        }

        public static string RemoveTheVial {
            get { return ResourceManager.GetString("RemoveTheVial", resourceCulture); }
        }

        public static string ReplaceAtNextService {
            get { return ResourceManager.GetString("ReplaceAtNextService", resourceCulture); }
        }

        public static string ReportCreationFailed {
            get { return ResourceManager.GetString("ReportCreationFailed", resourceCulture); }
        }

        public static string Required {
            get { return ResourceManager.GetString("Required", resourceCulture); }
        }

        public static string ResetAdjustment {
            get { return ResourceManager.GetString("ResetAdjustment", resourceCulture); }
        }

        public static string ResetAndUpdateTheStatistic {
            get { return ResourceManager.GetString("ResetAndUpdateTheStatistic", resourceCulture); }
        }

        public static string ResetArmRackAdjustment {
            get { return ResourceManager.GetString("ResetArmRackAdjustment", resourceCulture); }
        }

        public static string ResetMechanics {
            get { return ResourceManager.GetString("ResetMechanics", resourceCulture); }
        }

        public static string ResetRinsingStationAdjustment {
            get { return ResourceManager.GetString("ResetRinsingStationAdjustment", resourceCulture); }
        }

        public static string ResetRotationAdjustment {
            get { return ResourceManager.GetString("ResetRotationAdjustment", resourceCulture); }
        }

        public static string ResetStatisticDoneInstruktion {
            get { return ResourceManager.GetString("ResetStatisticDoneInstruktion", resourceCulture); }
        }

        public static string ResetStatisticsInstruktion {
            get { return ResourceManager.GetString("ResetStatisticsInstruktion", resourceCulture); }
        }

        public static string ResetStatisticsTitle {
            get { return ResourceManager.GetString("ResetStatisticsTitle", resourceCulture); }
        }

        public static string ResetTowerAdjustment {
            get { return ResourceManager.GetString("ResetTowerAdjustment", resourceCulture); }
        }

        public static string ResettingArmRackAdjustment {
            get { return ResourceManager.GetString("ResettingArmRackAdjustment", resourceCulture); }
        }

        public static string ResettingRinsingStationAdjustment {
            get { return ResourceManager.GetString("ResettingRinsingStationAdjustment", resourceCulture); }
        }

        public static string Reversible {
            get { return ResourceManager.GetString("Reversible", resourceCulture); }
        }

        public static string Rinse1ValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("Rinse1ValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string Rinse2ValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("Rinse2ValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string Rinse3ValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("Rinse3ValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string RinseDryValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("RinseDryValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string RinsePumpCheck {
            get { return ResourceManager.GetString("RinsePumpCheck", resourceCulture); }
        }

        public static string RinsingStationAdjustmentTitle {
            get { return ResourceManager.GetString("RinsingStationAdjustmentTitle", resourceCulture); }
        }

        public static string RotateRack {
            get { return ResourceManager.GetString("RotateRack", resourceCulture); }
        }

        public static string RotationPositionAdjustmentTitle {
            get { return ResourceManager.GetString("RotationPositionAdjustmentTitle", resourceCulture); }
        }

        public static string SPR200 {
            get { return ResourceManager.GetString("SPR200", resourceCulture); }
        }

        public static string SafetyCoverTest {
            get { return ResourceManager.GetString("SafetyCoverTest", resourceCulture); }
        }

        public static string SafetyCoverTestResultFromTheInstrument {
            get { return ResourceManager.GetString("SafetyCoverTestResultFromTheInstrument", resourceCulture); }
        }

        public static string Sample1ValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("Sample1ValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string Sample2ValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("Sample2ValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string SavingAdjustDate {
            get { return ResourceManager.GetString("SavingAdjustDate", resourceCulture); }
        }

        public static string SeeTheStatusBelow {
            get { return ResourceManager.GetString("SeeTheStatusBelow", resourceCulture); }
        }

        public static string SelectPassedOrFailed {
            get { return ResourceManager.GetString("SelectPassedOrFailed", resourceCulture); }
        }

        public static string SelectTheDeviceAndRackType {
            get { return ResourceManager.GetString("SelectTheDeviceAndRackType", resourceCulture); }
        }

        public static string SensorsTestsTitle {
            get { return ResourceManager.GetString("SensorsTestsTitle", resourceCulture); }
        }

        public static string SetDeviceTypeTitle {
            get { return ResourceManager.GetString("SetDeviceTypeTitle", resourceCulture); }
        }

        public static string SingleValues {
            get { return ResourceManager.GetString("SingleValues", resourceCulture); }
        }

        public static string SmartSampleTestInner {
            get { return ResourceManager.GetString("SmartSampleTestInner", resourceCulture); }
        }

        public static string SmartSampleTestInnerResult {
            get { return ResourceManager.GetString("SmartSampleTestInnerResult", resourceCulture); }
        }

        public static string SmartSampleTestOuter {
            get { return ResourceManager.GetString("SmartSampleTestOuter", resourceCulture); }
        }

        public static string SmartSampleTestOuterResult {
            get { return ResourceManager.GetString("SmartSampleTestOuterResult", resourceCulture); }
        }

        public static string SmartSensArmATestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("SmartSensArmATestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string SmartSensArmBTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("SmartSensArmBTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string SmartSensDetectionTestArmA {
            get { return ResourceManager.GetString("SmartSensDetectionTestArmA", resourceCulture); }
        }

        public static string SmartSensDetectionTestArmB {
            get { return ResourceManager.GetString("SmartSensDetectionTestArmB", resourceCulture); }
        }

        public static string SoftwareUpdateTitle {
            get { return ResourceManager.GetString("SoftwareUpdateTitle", resourceCulture); }
        }

        public static string Source {
            get { return ResourceManager.GetString("Source", resourceCulture); }
        }

        public static string SpeedPercent {
            get { return ResourceManager.GetString("SpeedPercent", resourceCulture); }
        }

        public static string Status {
            get { return ResourceManager.GetString("Status", resourceCulture); }
        }

        public static string StatusTestInstruction {
            get { return ResourceManager.GetString("StatusTestInstruction", resourceCulture); }
        }

        public static string Stirrer1CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer1CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer1Test {
            get { return ResourceManager.GetString("Stirrer1Test", resourceCulture); }
        }

        public static string Stirrer1TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer1TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Stirrer2CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer2CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer2Test {
            get { return ResourceManager.GetString("Stirrer2Test", resourceCulture); }
        }

        public static string Stirrer2TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer2TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Stirrer3CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer3CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer3Test {
            get { return ResourceManager.GetString("Stirrer3Test", resourceCulture); }
        }

        public static string Stirrer3TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer3TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Stirrer4CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer4CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer4Test {
            get { return ResourceManager.GetString("Stirrer4Test", resourceCulture); }
        }

        public static string Stirrer4TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer4TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Stirrer5CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer5CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer5Test {
            get { return ResourceManager.GetString("Stirrer5Test", resourceCulture); }
        }

        public static string Stirrer5TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer5TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string Stirrer6CheckIfYouCanNotifyThePumpActivity {
            get { return ResourceManager.GetString("Stirrer6CheckIfYouCanNotifyThePumpActivity", resourceCulture); }
        }

        public static string Stirrer6Test {
            get { return ResourceManager.GetString("Stirrer6Test", resourceCulture); }
        }

        public static string Stirrer6TestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("Stirrer6TestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string StirrerTestTitle {
            get { return ResourceManager.GetString("StirrerTestTitle", resourceCulture); }
        }

        public static string StirrerTestTitleManual {
            get { return ResourceManager.GetString("StirrerTestTitleManual", resourceCulture); }
        }

        public static string StopRack {
            get { return ResourceManager.GetString("StopRack", resourceCulture); }
        }

        public static string SwVersion {
            get { return ResourceManager.GetString("SwVersion", resourceCulture); }
        }

        public static string SwitchOffInstrument {
            get { return ResourceManager.GetString("SwitchOffInstrument", resourceCulture); }
        }

        public static string SwitchOnInstrumentAndContinue {
            get { return ResourceManager.GetString("SwitchOnInstrumentAndContinue", resourceCulture); }
        }

        public static string TalkToCustomer {
            get { return ResourceManager.GetString("TalkToCustomer", resourceCulture); }
        }

        public static string Test {
            get { return ResourceManager.GetString("Test", resourceCulture); }
        }

        public static string TestIsRunning {
            get { return ResourceManager.GetString("TestIsRunning", resourceCulture); }
        }

        public static string TestTheOppositeAndLastPositionDocument {
            get { return ResourceManager.GetString("TestTheOppositeAndLastPositionDocument", resourceCulture); }
        }

        public static string TestsAfterAdjustmentTitle {
            get { return ResourceManager.GetString("TestsAfterAdjustmentTitle", resourceCulture); }
        }

        public static string TheRackIsTurningCcwWithoutProblems {
            get { return ResourceManager.GetString("TheRackIsTurningCcwWithoutProblems", resourceCulture); }
        }

        public static string TheRackIsTurningCwWithoutProblems {
            get { return ResourceManager.GetString("TheRackIsTurningCwWithoutProblems", resourceCulture); }
        }

        public static string ThenSelectTheCorrespondingResult {
            get { return ResourceManager.GetString("ThenSelectTheCorrespondingResult", resourceCulture); }
        }

        public static string ThisPumpSuportsOnlyThreeValues {
            get { return ResourceManager.GetString("ThisPumpSuportsOnlyThreeValues", resourceCulture); }
        }

        public static string TowerAOrientation {
            get { return ResourceManager.GetString("TowerAOrientation", resourceCulture); }
        }

        public static string TowerATest {
            get { return ResourceManager.GetString("TowerATest", resourceCulture); }
        }

        public static string TowerATestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("TowerATestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string TowerAType {
            get { return ResourceManager.GetString("TowerAType", resourceCulture); }
        }

        public static string TowerAdjustmentDone {
            get { return ResourceManager.GetString("TowerAdjustmentDone", resourceCulture); }
        }

        public static string TowerAdjustmentInProgress {
            get { return ResourceManager.GetString("TowerAdjustmentInProgress", resourceCulture); }
        }

        public static string TowerAdjustmentTitle {
            get { return ResourceManager.GetString("TowerAdjustmentTitle", resourceCulture); }
        }

        public static string TowerBOrientation {
            get { return ResourceManager.GetString("TowerBOrientation", resourceCulture); }
        }

        public static string TowerBTest {
            get { return ResourceManager.GetString("TowerBTest", resourceCulture); }
        }

        public static string TowerBTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("TowerBTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string TowerBType {
            get { return ResourceManager.GetString("TowerBType", resourceCulture); }
        }

        public static string TriggerSmartSensA {
            get { return ResourceManager.GetString("TriggerSmartSensA", resourceCulture); }
        }

        public static string TriggerSmartSensB {
            get { return ResourceManager.GetString("TriggerSmartSensB", resourceCulture); }
        }

        public static string Twenty {
            get { return ResourceManager.GetString("Twenty", resourceCulture); }
        }

        public static string TypeNotDefined {
            get { return ResourceManager.GetString("TypeNotDefined", resourceCulture); }
        }

        public static string UpdateFailed {
            get { return ResourceManager.GetString("UpdateFailed", resourceCulture); }
        }

        public static string UpperSlot {
            get { return ResourceManager.GetString("UpperSlot", resourceCulture); }
        }

        public static string UsbTest {
            get { return ResourceManager.GetString("UsbTest", resourceCulture); }
        }

        public static string UsbTestResultReturnedFromInstrument {
            get { return ResourceManager.GetString("UsbTestResultReturnedFromInstrument", resourceCulture); }
        }

        public static string VailDetectionTest {
            get { return ResourceManager.GetString("VailDetectionTest", resourceCulture); }
        }

        public static string Value {
            get { return ResourceManager.GetString("Value", resourceCulture); }
        }

        public static string VialDetectionTestReturned {
            get { return ResourceManager.GetString("VialDetectionTestReturned", resourceCulture); }
        }

        public static string VisualChecksTitle {
            get { return ResourceManager.GetString("VisualChecksTitle", resourceCulture); }
        }

        public static string VisualInspectionInstruction {
            get { return ResourceManager.GetString("VisualInspectionInstruction", resourceCulture); }
        }

        public static string VisualInspectionTitle {
            get { return ResourceManager.GetString("VisualInspectionTitle", resourceCulture); }
        }

        public static string VoltUnit {
            get { return ResourceManager.GetString("VoltUnit", resourceCulture); }
        }

        public static string VoltageAtChannel {
            get { return ResourceManager.GetString("VoltageAtChannel", resourceCulture); }
        }

        public static string VoltageAtPercentSpeed {
            get { return ResourceManager.GetString("VoltageAtPercentSpeed", resourceCulture); }
        }

        public static string WaitUntilActGasFlowIsTargetGasFlow {
            get { return ResourceManager.GetString("WaitUntilActGasFlowIsTargetGasFlow", resourceCulture); }
        }

        public static string WaitUntilActTempIsTargetTemp {
            get { return ResourceManager.GetString("WaitUntilActTempIsTargetTemp", resourceCulture); }
        }

        public static string WasTheTestSuccessfull {
            get { return ResourceManager.GetString("WasTheTestSuccessfull", resourceCulture); }
        }

        public static string WasteValveCheckIfYouCanNotifyTheValveActivity {
            get { return ResourceManager.GetString("WasteValveCheckIfYouCanNotifyTheValveActivity", resourceCulture); }
        }

        public static string YouMustConnectTheDevice {
            get { return ResourceManager.GetString("YouMustConnectTheDevice", resourceCulture); }
        }

        public static string Zero {
            get { return ResourceManager.GetString("Zero", resourceCulture); }
        }
    }
}
