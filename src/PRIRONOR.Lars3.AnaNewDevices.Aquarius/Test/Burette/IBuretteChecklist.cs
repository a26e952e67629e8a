using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    /// <summary>
    /// The items the technician checks by hand on a burette after its device tests.
    /// </summary>
    public interface IBuretteChecklist : IChecklistItems
    {
    }
}
