using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode
{
    /// <summary>
    /// The checklist of the visual checks of a generator electrode.
    /// </summary>
    public interface IGeneratorElectrodeVisualChecksList : IMultipleBaseChecklist
    {
    }
}
