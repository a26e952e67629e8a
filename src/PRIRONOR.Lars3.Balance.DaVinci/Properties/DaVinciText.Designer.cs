namespace PRIRONOR.Lars3.Balance.DaVinci.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DaVinciText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal DaVinciText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Balance.DaVinci.Properties.DaVinciText", typeof(DaVinciText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string AdjustCouplingPositionInstructions {
            get { return ResourceManager.GetString("AdjustCouplingPositionInstructions", resourceCulture); }
        }

        public static string ClickAnyControlToContinue {
            get { return ResourceManager.GetString("ClickAnyControlToContinue", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ClickNextToSetTheLiftAndDosingModule {
            get { return ResourceManager.GetString("ClickNextToSetTheLiftAndDosingModule", resourceCulture); }
        }

        public static string ConfirmResultAndClickFinishToEndTheTask {
            get { return ResourceManager.GetString("ConfirmResultAndClickFinishToEndTheTask", resourceCulture); }
        }

        public static string ContinueYourWork {
            get { return ResourceManager.GetString("ContinueYourWork", resourceCulture); }
        }

        public static string DosesOutsideTargetTolerance {
            get { return ResourceManager.GetString("DosesOutsideTargetTolerance", resourceCulture); }
        }

        public static string DosesOutsideTimeLimit {
            get { return ResourceManager.GetString("DosesOutsideTimeLimit", resourceCulture); }
        }

        public static string DosingLiftTest {
            get { return ResourceManager.GetString("DosingLiftTest", resourceCulture); }
        }

        public static string DosingModuleIsReadyForTransportation {
            get { return ResourceManager.GetString("DosingModuleIsReadyForTransportation", resourceCulture); }
        }

        public static string FailedText {
            get { return ResourceManager.GetString("FailedText", resourceCulture); }
        }

        public static string Finishing {
            get { return ResourceManager.GetString("Finishing", resourceCulture); }
        }

        public static string HighestCouplingPositionReached {
            get { return ResourceManager.GetString("HighestCouplingPositionReached", resourceCulture); }
        }

        public static string InputValueMustBeGreaterOrEqual {
            get { return ResourceManager.GetString("InputValueMustBeGreaterOrEqual", resourceCulture); }
        }

        public static string InputValueMustBeSmallerOrEqual {
            get { return ResourceManager.GetString("InputValueMustBeSmallerOrEqual", resourceCulture); }
        }

        public static string LoadMcpToleraceProfilesInstruction {
            get { return ResourceManager.GetString("LoadMcpToleraceProfilesInstruction", resourceCulture); }
        }

        public static string LoadQuantosDevicesSerialNumber {
            get { return ResourceManager.GetString("LoadQuantosDevicesSerialNumber", resourceCulture); }
        }

        public static string LowestCouplingPositionReached {
            get { return ResourceManager.GetString("LowestCouplingPositionReached", resourceCulture); }
        }

        public static string MeanDosedWeight {
            get { return ResourceManager.GetString("MeanDosedWeight", resourceCulture); }
        }

        public static string MessageFromDevice {
            get { return ResourceManager.GetString("MessageFromDevice", resourceCulture); }
        }

        public static string MinWeighTest {
            get { return ResourceManager.GetString("MinWeighTest", resourceCulture); }
        }

        public static string MotorTestDeviceProblem {
            get { return ResourceManager.GetString("MotorTestDeviceProblem", resourceCulture); }
        }

        public static string MotorTestFailedTimeLimit {
            get { return ResourceManager.GetString("MotorTestFailedTimeLimit", resourceCulture); }
        }

        public static string MotorTestInProgress {
            get { return ResourceManager.GetString("MotorTestInProgress", resourceCulture); }
        }

        public static string MotorTestPassed {
            get { return ResourceManager.GetString("MotorTestPassed", resourceCulture); }
        }

        public static string MountTheServiceContainers {
            get { return ResourceManager.GetString("MountTheServiceContainers", resourceCulture); }
        }

        public static string NoDosingHeadDetected {
            get { return ResourceManager.GetString("NoDosingHeadDetected", resourceCulture); }
        }

        public static string NoVesevmeVeltedPlaceVesselAndTryAgain {
            get { return ResourceManager.GetString("NoVesevmeVeltedPlaceVesselAndTryAgain", resourceCulture); }
        }

        public static string Or {
            get { return ResourceManager.GetString("Or", resourceCulture); }
        }

        public static string OverallPassFail {
            get { return ResourceManager.GetString("OverallPassFail", resourceCulture); }
        }

        public static string PassedText {
            get { return ResourceManager.GetString("PassedText", resourceCulture); }
        }

        public static string PerformTheSampleChangerTest {
            get { return ResourceManager.GetString("PerformTheSampleChangerTest", resourceCulture); }
        }

        public static string PerformTheTest {
            get { return ResourceManager.GetString("PerformTheTest", resourceCulture); }
        }

        public static string PleaseAdjustTheCouplingPosition {
            get { return ResourceManager.GetString("PleaseAdjustTheCouplingPosition", resourceCulture); }
        }

        public static string PleaseInsertAnEmptyDosingHead {
            get { return ResourceManager.GetString("PleaseInsertAnEmptyDosingHead", resourceCulture); }
        }

        public static string PositionUnreachable {
            get { return ResourceManager.GetString("PositionUnreachable", resourceCulture); }
        }

        public static string PositioningTestTitle {
            get { return ResourceManager.GetString("PositioningTestTitle", resourceCulture); }
        }

        public static string PowderDosingTest {
            get { return ResourceManager.GetString("PowderDosingTest", resourceCulture); }
        }

        public static string Qs3FunctionTest {
            get { return ResourceManager.GetString("Qs3FunctionTest", resourceCulture); }
        }

        public static string RemoveAllDraftShields {
            get { return ResourceManager.GetString("RemoveAllDraftShields", resourceCulture); }
        }

        public static string SelectNumberOfSeries {
            get { return ResourceManager.GetString("SelectNumberOfSeries", resourceCulture); }
        }

        public static string SelectionCannotExceedRemainingDoses {
            get { return ResourceManager.GetString("SelectionCannotExceedRemainingDoses", resourceCulture); }
        }

        public static string TestIsRunning {
            get { return ResourceManager.GetString("TestIsRunning", resourceCulture); }
        }

        public static string TheSelectedCouplingPositionIsOutOfRange {
            get { return ResourceManager.GetString("TheSelectedCouplingPositionIsOutOfRange", resourceCulture); }
        }

        public static string ToleraceProfilesLoaded {
            get { return ResourceManager.GetString("ToleraceProfilesLoaded", resourceCulture); }
        }

        public static string TransportPreparation {
            get { return ResourceManager.GetString("TransportPreparation", resourceCulture); }
        }
    }
}
