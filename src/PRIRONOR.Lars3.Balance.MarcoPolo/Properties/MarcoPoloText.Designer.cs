namespace PRIRONOR.Lars3.Balance.MarcoPolo.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MarcoPoloText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal MarcoPoloText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Balance.MarcoPolo.Properties.MarcoPoloText", typeof(MarcoPoloText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ClickFinishToEndTheTask {
            get { return ResourceManager.GetString("ClickFinishToEndTheTask", resourceCulture); }
        }

        public static string ClickNextToCopyTheSoftware {
            get { return ResourceManager.GetString("ClickNextToCopyTheSoftware", resourceCulture); }
        }

        public static string FileAlreadyExistsInTheTargetStoragePlace {
            get { return ResourceManager.GetString("FileAlreadyExistsInTheTargetStoragePlace", resourceCulture); }
        }

        public static string ManageWeighingProfilesTitle {
            get { return ResourceManager.GetString("ManageWeighingProfilesTitle", resourceCulture); }
        }

        public static string NextCalibrationDate {
            get { return ResourceManager.GetString("NextCalibrationDate", resourceCulture); }
        }

        public static string NoCalNoMw {
            get { return ResourceManager.GetString("NoCalNoMw", resourceCulture); }
        }

        public static string NoSuitableSwFound {
            get { return ResourceManager.GetString("NoSuitableSwFound", resourceCulture); }
        }

        public static string OnlyCal {
            get { return ResourceManager.GetString("OnlyCal", resourceCulture); }
        }

        public static string OnlyMw {
            get { return ResourceManager.GetString("OnlyMw", resourceCulture); }
        }

        public static string PleaseWait {
            get { return ResourceManager.GetString("PleaseWait", resourceCulture); }
        }

        public static string ProfileType {
            get { return ResourceManager.GetString("ProfileType", resourceCulture); }
        }

        public static string SoftwareIsCopied {
            get { return ResourceManager.GetString("SoftwareIsCopied", resourceCulture); }
        }

        public static string UpdateFailed {
            get { return ResourceManager.GetString("UpdateFailed", resourceCulture); }
        }

        public static string UpdatePackageInstruction {
            get { return ResourceManager.GetString("UpdatePackageInstruction", resourceCulture); }
        }

        public static string Updating {
            get { return ResourceManager.GetString("Updating", resourceCulture); }
        }

        public static string WithCalAndMw {
            get { return ResourceManager.GetString("WithCalAndMw", resourceCulture); }
        }

        public static string TerminalTestTitle {
            get { return ResourceManager.GetString("TerminalTestTitle", resourceCulture); }
        }

        public static string BrightnessTest {
            get { return ResourceManager.GetString("BrightnessTest", resourceCulture); }
        }

        public static string TouchAndDisplayTest {
            get { return ResourceManager.GetString("TouchAndDisplayTest", resourceCulture); }
        }

        public static string SoundTest {
            get { return ResourceManager.GetString("SoundTest", resourceCulture); }
        }

        public static string StatusLightTest {
            get { return ResourceManager.GetString("StatusLightTest", resourceCulture); }
        }

        public static string BacklitTest {
            get { return ResourceManager.GetString("BacklitTest", resourceCulture); }
        }

        public static string IdNumber {
            get { return ResourceManager.GetString("IdNumber", resourceCulture); }
        }

        public static string OneSd {
            get { return ResourceManager.GetString("OneSd", resourceCulture); }
        }

        public static string TwoSd {
            get { return ResourceManager.GetString("TwoSd", resourceCulture); }
        }

        public static string ThreeSd {
            get { return ResourceManager.GetString("ThreeSd", resourceCulture); }
        }
    }
}
