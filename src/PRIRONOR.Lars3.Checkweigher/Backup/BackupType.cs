namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Kind of backup created on the checkweigher: the files as found before the service, or as left after it.
    /// </summary>
    public enum BackupType
    {
        /// <summary>
        /// Files as found, before the service.
        /// </summary>
        AsFound,

        /// <summary>
        /// Files as left, after the service.
        /// </summary>
        AsLeft
    }
}
