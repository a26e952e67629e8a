using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest
{
    /// <summary>
    /// Dashboard of a single-module test or calibration: it shows the chapters of its executable,
    /// starts their steps and finishes once the executable can finish.
    /// </summary>
    public abstract class SingleModuleFunctionalTestBaseActivity : WorkflowExecutableActivity
    {
        protected SingleModuleFunctionalTestBaseActivity(SingleModuleFunctionalTestBaseExecutable executable)
            : base(executable)
        {
        }
    }
}
