namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// The visual inspection steps of a maintenance, one per defined module.
    /// </summary>
    public interface IVisualInspectionWorkflow : IDefinableModulesWorkflow
    {
    }
}
