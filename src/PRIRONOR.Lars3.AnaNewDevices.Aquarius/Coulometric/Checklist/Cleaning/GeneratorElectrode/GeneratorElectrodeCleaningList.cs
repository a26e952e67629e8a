/*
 * Adds no members; behaviour is inherited from CleaningBaseList, and the interface gives it a
 * distinct type.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode
{
    public class GeneratorElectrodeCleaningList : CleaningBaseList, IGeneratorElectrodeCleaningList
    {
    }
}
