using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DSens
{
    /// <summary>
    /// The cleaning checklist of the dSens sensor in the maintenance workflow.
    /// </summary>
    public interface IDSensCleaningList : IMultipleBaseChecklist
    {
    }
}
