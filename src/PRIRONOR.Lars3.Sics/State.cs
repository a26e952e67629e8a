namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// What a command expects after it has processed one reply line.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// More reply lines belong to the command.
        /// </summary>
        WaitForNewResponse,

        /// <summary>
        /// The command has its last reply line.
        /// </summary>
        Finished,

        /// <summary>
        /// Same as <see cref="Finished"/>.
        /// </summary>
        Complete = Finished
    }
}
