namespace PRIRONOR.Lars3.Shell.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class LarsText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LarsText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Shell.Properties.LarsText", typeof(LarsText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Confirm {
            get { return ResourceManager.GetString("Confirm", resourceCulture); }
        }

        public static string ConnectionAttemptFailed {
            get { return ResourceManager.GetString("ConnectionAttemptFailed", resourceCulture); }
        }

        public static string DsmErrorDescription {
            get { return ResourceManager.GetString("DsmErrorDescription", resourceCulture); }
        }

        public static string DsmErrorTitle {
            get { return ResourceManager.GetString("DsmErrorTitle", resourceCulture); }
        }

        public static string DsmNoUserErrorDescription {
            get { return ResourceManager.GetString("DsmNoUserErrorDescription", resourceCulture); }
        }

        public static string DsmServiceProviderDescription {
            get { return ResourceManager.GetString("DsmServiceProviderDescription", resourceCulture); }
        }

        public static string DsmSkillSetDescription {
            get { return ResourceManager.GetString("DsmSkillSetDescription", resourceCulture); }
        }

        public static string Error {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        public static string ExecutableStartErrorTitle {
            get { return ResourceManager.GetString("ExecutableStartErrorTitle", resourceCulture); }
        }

        public static string ExecutorStateCanceling {
            get { return ResourceManager.GetString("ExecutorStateCanceling", resourceCulture); }
        }

        public static string ExecutorStateIdle {
            get { return ResourceManager.GetString("ExecutorStateIdle", resourceCulture); }
        }

        public static string ExecutorStateShuttingDown {
            get { return ResourceManager.GetString("ExecutorStateShuttingDown", resourceCulture); }
        }

        public static string ExecutorStateSwitching {
            get { return ResourceManager.GetString("ExecutorStateSwitching", resourceCulture); }
        }

        public static string SoftwareInstallationRequired {
            get { return ResourceManager.GetString("SoftwareInstallationRequired", resourceCulture); }
        }

        public static string ThePreviousTaskHasNotCompletedYet {
            get { return ResourceManager.GetString("ThePreviousTaskHasNotCompletedYet", resourceCulture); }
        }
    }
}
