namespace PRIRONOR.Lars3.Checkweigher.Properties {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CheckweigherText {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal CheckweigherText() {
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Checkweigher.Properties.CheckweigherText", typeof(CheckweigherText).Assembly);
                }
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string BackupFailedInstruction {
            get { return ResourceManager.GetString("BackupFailedInstruction", resourceCulture); }
        }

        public static string BackupSucceededInstruction {
            get { return ResourceManager.GetString("BackupSucceededInstruction", resourceCulture); }
        }

        public static string BackupTitle {
            get { return ResourceManager.GetString("BackupTitle", resourceCulture); }
        }

        public static string BrowseToRepositoryInstruction {
            get { return ResourceManager.GetString("BrowseToRepositoryInstruction", resourceCulture); }
        }

        public static string CalibrationActivityTitle {
            get { return ResourceManager.GetString("CalibrationActivityTitle", resourceCulture); }
        }

        public static string DeleteConfirmationMessage {
            get { return ResourceManager.GetString("DeleteConfirmationMessage", resourceCulture); }
        }

        public static string DeleteConfirmationTitle {
            get { return ResourceManager.GetString("DeleteConfirmationTitle", resourceCulture); }
        }

        public static string DeviceDataGroup {
            get { return ResourceManager.GetString("DeviceDataGroup", resourceCulture); }
        }

        public static string NoOrderInstruction {
            get { return ResourceManager.GetString("NoOrderInstruction", resourceCulture); }
        }

        public static string NoResultsAvailableInstruction {
            get { return ResourceManager.GetString("NoResultsAvailableInstruction", resourceCulture); }
        }

        public static string OrderExpiredInstruction {
            get { return ResourceManager.GetString("OrderExpiredInstruction", resourceCulture); }
        }

        public static string OrderReadyManualInstruction {
            get { return ResourceManager.GetString("OrderReadyManualInstruction", resourceCulture); }
        }

        public static string OrderReadyOnlineInstruction {
            get { return ResourceManager.GetString("OrderReadyOnlineInstruction", resourceCulture); }
        }

        public static string OrderTransferFailedInstruction {
            get { return ResourceManager.GetString("OrderTransferFailedInstruction", resourceCulture); }
        }

        public static string OrderTransferredManualInstruction {
            get { return ResourceManager.GetString("OrderTransferredManualInstruction", resourceCulture); }
        }

        public static string OrderTransferredOnlineInstruction {
            get { return ResourceManager.GetString("OrderTransferredOnlineInstruction", resourceCulture); }
        }

        public static string OrderTransferringInstruction {
            get { return ResourceManager.GetString("OrderTransferringInstruction", resourceCulture); }
        }

        public static string RemarksNotAvailable {
            get { return ResourceManager.GetString("RemarksNotAvailable", resourceCulture); }
        }

        public static string RestoreTitle {
            get { return ResourceManager.GetString("RestoreTitle", resourceCulture); }
        }

        public static string ResultTransferFailedInstruction {
            get { return ResourceManager.GetString("ResultTransferFailedInstruction", resourceCulture); }
        }

        public static string ResultsTransferredInstruction {
            get { return ResourceManager.GetString("ResultsTransferredInstruction", resourceCulture); }
        }

        public static string ResultsTransferringInstruction {
            get { return ResourceManager.GetString("ResultsTransferringInstruction", resourceCulture); }
        }

        public static string RetreivingBackupListInstruction {
            get { return ResourceManager.GetString("RetreivingBackupListInstruction", resourceCulture); }
        }

        public static string RetrievingBackupListFailedInstruction {
            get { return ResourceManager.GetString("RetrievingBackupListFailedInstruction", resourceCulture); }
        }

        public static string SavingFilesInstruction {
            get { return ResourceManager.GetString("SavingFilesInstruction", resourceCulture); }
        }

        public static string SelectFilesToBackupInstruction {
            get { return ResourceManager.GetString("SelectFilesToBackupInstruction", resourceCulture); }
        }

        public static string ServiceGroup {
            get { return ResourceManager.GetString("ServiceGroup", resourceCulture); }
        }
    }
}
