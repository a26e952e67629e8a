using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump
{
    /// <summary>
    /// The visual check items of the dPump (see VisualChecksBaseList, which holds the items by the name of this type).
    /// </summary>
    public class DPumpVisualChecksList : VisualChecksBaseList, IDPumpVisualChecksList
    {
    }
}
