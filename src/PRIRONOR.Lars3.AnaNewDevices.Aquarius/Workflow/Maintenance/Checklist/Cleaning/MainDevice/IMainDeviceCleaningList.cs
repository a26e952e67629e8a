using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.MainDevice
{
    /// <summary>
    /// The cleaning checklist of the titrator (main device) in the maintenance workflow.
    /// </summary>
    public interface IMainDeviceCleaningList : IMultipleBaseChecklist
    {
    }
}
