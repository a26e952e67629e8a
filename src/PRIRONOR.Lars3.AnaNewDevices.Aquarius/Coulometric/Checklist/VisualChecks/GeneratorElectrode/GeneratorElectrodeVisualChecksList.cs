/*
 * Empty subclass of VisualChecksBaseList; the interface gives the visual-checks activity a
 * distinct dependency type.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode
{
    public class GeneratorElectrodeVisualChecksList : VisualChecksBaseList, IGeneratorElectrodeVisualChecksList
    {
    }
}
