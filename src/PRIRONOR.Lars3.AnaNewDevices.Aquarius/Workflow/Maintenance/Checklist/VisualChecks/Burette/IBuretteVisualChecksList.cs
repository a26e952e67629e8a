using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette
{
    /// <summary>
    /// The visual checks checklist of the burette in the maintenance workflow.
    /// </summary>
    public interface IBuretteVisualChecksList : IMultipleBaseChecklist
    {
    }
}
