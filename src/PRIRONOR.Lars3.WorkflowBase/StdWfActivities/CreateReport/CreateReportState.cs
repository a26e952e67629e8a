namespace PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport
{
    /// <summary>
    /// Create report states
    /// </summary>
    public enum CreateReportState
    {
        /// <summary>
        /// Wait for creating anf assemble documents
        /// </summary>

        WaitForCreating,

        /// <summary>
        /// Create and assemble documents
        /// </summary>
        Creating,

        /// <summary>
        /// Current report was created and assembled
        /// </summary>
        Created,

        /// <summary>
        /// Create report was failed
        /// </summary>
        CreatingFailed,

        /// <summary>
        /// Current login user does not have permission to create the report
        /// </summary>
        UserHasNoRights,

        /// <summary>
        /// Workflow is finished
        /// </summary>
        Finished
    }
}
