using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens
{
    /// <summary>
    /// The visual checks checklist of the dSens sensor in the maintenance workflow.
    /// </summary>
    public interface IDSensVisualChecksList : IMultipleBaseChecklist
    {
    }
}
