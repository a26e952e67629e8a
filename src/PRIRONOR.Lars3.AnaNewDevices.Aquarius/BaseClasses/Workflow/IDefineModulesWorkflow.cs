namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// The workflow in which the modules of the report are defined; the following workflows use the
    /// defined modules.
    /// </summary>
    public interface IDefineModulesWorkflow : IAquariusBaseWorkflow
    {
        /// <summary>
        /// Gets whether the module definition is complete, so the workflow can be finished.
        /// </summary>
        bool CanFinish { get; }
    }
}
