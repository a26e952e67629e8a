namespace PRIRONOR.Lars3.Checkweigher.Backup
{
    /// <summary>
    /// States of the restore activity; it starts Ready.
    /// </summary>
    public enum RestoreActivityState
    {
        /// <summary>
        /// A restore can be started.
        /// </summary>
        Ready,

        /// <summary>
        /// A restore is running.
        /// </summary>
        Restoring,

        /// <summary>
        /// The restore finished.
        /// </summary>
        RestoringSucceeded,

        /// <summary>
        /// The restore failed; it can be started again.
        /// </summary>
        RestoringFailed
    }
}
