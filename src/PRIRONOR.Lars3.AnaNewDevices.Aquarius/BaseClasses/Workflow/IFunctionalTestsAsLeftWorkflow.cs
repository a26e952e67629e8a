namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow
{
    /// <summary>
    /// The functional tests of the defined modules after the maintenance (as left).
    /// </summary>
    public interface IFunctionalTestsAsLeftWorkflow : IDefinableModulesWorkflow
    {
    }
}
