using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode
{
    /// <summary>
    /// The checklist of the cleaning of a generator electrode.
    /// </summary>
    public interface IGeneratorElectrodeCleaningList : IMultipleBaseChecklist
    {
    }
}
