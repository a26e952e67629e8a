namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// The cleaning steps of a maintenance, one per defined module.
    /// </summary>
    public interface ICleaningWorkflow : IDefinableModulesWorkflow
    {
    }
}
