using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DPump
{
    /// <summary>
    /// The checklist of the cleaning of a dPump.
    /// </summary>
    public interface IDPumpCleaningList : IMultipleBaseChecklist
    {
    }
}
