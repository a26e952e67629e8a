using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive
{
    /// <summary>
    /// The checklist of the cleaning of a dDrive.
    /// </summary>
    public interface IDDriveCleaningList : IMultipleBaseChecklist
    {
    }
}
