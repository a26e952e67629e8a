using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The closing steps of the maintenance workflow (see ClosingStepsList); the titrator is
    /// disconnected when they start.
    /// </summary>
    public class ClosingStepsActivity : ClosingStepsBaseActivity
    {
        public ClosingStepsActivity(IClosingStepsList closingStepsList, ICore core, IDeviceCommunication deviceCommunication)
            : base(closingStepsList, core, deviceCommunication)
        {
        }
    }
}
