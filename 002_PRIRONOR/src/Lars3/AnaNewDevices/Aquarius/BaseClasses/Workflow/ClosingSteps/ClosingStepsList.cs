namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps
{
    /// <summary>
    /// Empty closing steps list registered as a unique extension.
    /// </summary>
    public class ClosingStepsList : IClosingStepsList, IUniqueExtension
    {
        public ClosingStepsList()
        {
        }
    }
}
