namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// Storage status of a backup; a new backup starts as NotStored.
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// The backup is not stored in the DSM yet.
        /// </summary>
        NotStored,

        /// <summary>
        /// The backup is stored in the DSM.
        /// </summary>
        Stored
    }
}
