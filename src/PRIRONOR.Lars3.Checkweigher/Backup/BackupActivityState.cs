namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// States of the backup activity.
    /// </summary>
    public enum BackupActivityState
    {
        /// <summary>
        /// The backup list is read from the device.
        /// </summary>
        ScanningBackups,

        /// <summary>
        /// The user selects the backups to store.
        /// </summary>
        SelectingBackups,

        /// <summary>
        /// The selected backups are stored.
        /// </summary>
        StoringBackups,

        /// <summary>
        /// The backup list could not be read.
        /// </summary>
        ScanningFailed,

        /// <summary>
        /// All selected backups were stored.
        /// </summary>
        StoringSucceeded,

        /// <summary>
        /// Storing a backup failed.
        /// </summary>
        StoringFailed,

        /// <summary>
        /// The activity is finished.
        /// </summary>
        Finished
    }
}
