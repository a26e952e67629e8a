/*
 * The status of a workflow; IAquariusBaseWorkflow has one setter method per member.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    public enum WorkflowStatus
    {
        Active,
        Inactive,
        Finished
    }
}
