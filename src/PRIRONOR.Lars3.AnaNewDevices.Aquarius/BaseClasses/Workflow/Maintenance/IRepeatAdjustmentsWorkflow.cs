namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// The adjustments of a maintenance and the functional tests repeated after them.
    /// </summary>
    public interface IRepeatAdjustmentsWorkflow : IRepeatAdjustmentsBaseWorkflow
    {
    }
}
