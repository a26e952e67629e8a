using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump
{
    /// <summary>
    /// The visual checks checklist of the dPump in the maintenance workflow.
    /// </summary>
    public interface IDPumpVisualChecksList : IMultipleBaseChecklist
    {
    }
}
