namespace PRIRONOR.Lars3.Peripherals.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PeripheralsText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal PeripheralsText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Peripherals.Properties.PeripheralsText", typeof(PeripheralsText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Bar {
            get { return ResourceManager.GetString("Bar", resourceCulture); }
        }

        public static string ClickAnyControlToContinue {
            get { return ResourceManager.GetString("ClickAnyControlToContinue", resourceCulture); }
        }

        public static string ClickAnyControlToContinueOrFinish {
            get { return ResourceManager.GetString("ClickAnyControlToContinueOrFinish", resourceCulture); }
        }

        public static string ClickNextInstruction {
            get { return ResourceManager.GetString("ClickNextInstruction", resourceCulture); }
        }

        public static string ConfirmResultAndClickFinishToEndTheTask {
            get { return ResourceManager.GetString("ConfirmResultAndClickFinishToEndTheTask", resourceCulture); }
        }

        public static string CountDown {
            get { return ResourceManager.GetString("CountDown", resourceCulture); }
        }

        public static string DeviceInErrorState {
            get { return ResourceManager.GetString("DeviceInErrorState", resourceCulture); }
        }

        public static string LeakageTest {
            get { return ResourceManager.GetString("LeakageTest", resourceCulture); }
        }

        public static string NullPointFive {
            get { return ResourceManager.GetString("NullPointFive", resourceCulture); }
        }

        public static string NullPointFour {
            get { return ResourceManager.GetString("NullPointFour", resourceCulture); }
        }

        public static string NullPointSix {
            get { return ResourceManager.GetString("NullPointSix", resourceCulture); }
        }

        public static string NullPointThree {
            get { return ResourceManager.GetString("NullPointThree", resourceCulture); }
        }

        public static string OverPressure {
            get { return ResourceManager.GetString("OverPressure", resourceCulture); }
        }

        public static string OverPressureDetected {
            get { return ResourceManager.GetString("OverPressureDetected", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string Pressure {
            get { return ResourceManager.GetString("Pressure", resourceCulture); }
        }

        public static string PressureRelease {
            get { return ResourceManager.GetString("PressureRelease", resourceCulture); }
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

        public static string Ql3PumpGroup {
            get { return ResourceManager.GetString("Ql3PumpGroup", resourceCulture); }
        }

        public static string Ql3PumpTest {
            get { return ResourceManager.GetString("Ql3PumpTest", resourceCulture); }
        }

        public static string RemoveTubeAndAdapter {
            get { return ResourceManager.GetString("RemoveTubeAndAdapter", resourceCulture); }
        }

        public static string SetNewPressureValue {
            get { return ResourceManager.GetString("SetNewPressureValue", resourceCulture); }
        }

        public static string StartThePumpTest {
            get { return ResourceManager.GetString("StartThePumpTest", resourceCulture); }
        }

        public static string SystemLeakage {
            get { return ResourceManager.GetString("SystemLeakage", resourceCulture); }
        }
    }
}
