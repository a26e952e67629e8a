using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens
{
    /// <summary>
    /// The visual check items of the dSens sensor (see VisualChecksBaseList, which holds the items by the name of this type).
    /// </summary>
    public class DSensVisualChecksList : VisualChecksBaseList, IDSensVisualChecksList
    {
    }
}
