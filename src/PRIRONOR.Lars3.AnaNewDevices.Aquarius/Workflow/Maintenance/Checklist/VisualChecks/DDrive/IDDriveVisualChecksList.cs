using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive
{
    /// <summary>
    /// The visual checks checklist of the dDrive in the maintenance workflow.
    /// </summary>
    public interface IDDriveVisualChecksList : IMultipleBaseChecklist
    {
    }
}
