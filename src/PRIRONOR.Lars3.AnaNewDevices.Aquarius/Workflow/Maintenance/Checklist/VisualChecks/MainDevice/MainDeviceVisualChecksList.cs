using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.MainDevice
{
    /// <summary>
    /// The visual check items of the titrator (main device) (see VisualChecksBaseList, which holds the items by the name of this type).
    /// </summary>
    public class MainDeviceVisualChecksList : VisualChecksBaseList, IMainDeviceVisualChecksList
    {
    }
}
