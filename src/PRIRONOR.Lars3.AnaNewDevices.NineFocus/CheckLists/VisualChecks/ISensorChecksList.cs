using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.CheckLists.VisualChecks
{
    /// <summary>
    /// The checklist group of the sensor checks (SensorChecksList) that VisualChecksActivity shows.
    /// </summary>
    public interface ISensorChecksList : IMultipleBaseChecklist
    {
    }
}
