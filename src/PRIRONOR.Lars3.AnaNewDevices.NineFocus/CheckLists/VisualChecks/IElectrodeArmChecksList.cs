using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    /// <summary>
    /// The checklist group of the electrode arm checks (ElectrodeArmChecksList) that VisualChecksActivity shows.
    /// </summary>
    public interface IElectrodeArmChecksList : IMultipleBaseChecklist
    {
    }
}
