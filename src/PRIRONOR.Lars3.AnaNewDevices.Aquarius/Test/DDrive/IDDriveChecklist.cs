using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive
{
    /// <summary>
    /// The items the technician checks by hand on a dDrive after its device tests.
    /// </summary>
    public interface IDDriveChecklist : IChecklistItems
    {
    }
}
