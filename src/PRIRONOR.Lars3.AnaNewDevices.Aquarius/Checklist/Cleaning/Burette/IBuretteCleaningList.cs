using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette
{
    /// <summary>
    /// The checklist of the cleaning of a burette.
    /// </summary>
    public interface IBuretteCleaningList : IMultipleBaseChecklist
    {
    }
}
