using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test.Burette;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow
{
    /// <summary>
    /// The burette tests run inside the functional test workflow.
    /// </summary>
    public interface IBuretteWorkflowTestList : IBuretteTestBaseList
    {
    }
}
