namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard
{
    /// <summary>
    /// The standard dashboard of a workflow pro.
    /// </summary>
    public class StdWorkflowDashboardActivity : WorkflowDashboardBaseProActivity
    {
        public StdWorkflowDashboardActivity(WorkflowBaseProExecutable executable) : base(executable)
        {
        }
    }
}
