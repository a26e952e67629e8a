namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Where the backup activity takes its backups from.
    /// </summary>
    public enum BackupActivityMode
    {
        /// <summary>
        /// The backup folders listed on the connected checkweigher.
        /// </summary>
        Device,

        /// <summary>
        /// Folders the user imports from disk.
        /// </summary>
        Import
    }
}
