using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    /// <summary>
    /// The checklist group of the instrument housing checks (InstrumentChecksList) that VisualChecksActivity shows.
    /// </summary>
    public interface IInstrumentChecksList : IMultipleBaseChecklist
    {
    }
}
