using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.MainDevice
{
    /// <summary>
    /// The visual checks checklist of the titrator (main device) in the maintenance workflow.
    /// </summary>
    public interface IMainDeviceVisualChecksList : IMultipleBaseChecklist
    {
    }
}
