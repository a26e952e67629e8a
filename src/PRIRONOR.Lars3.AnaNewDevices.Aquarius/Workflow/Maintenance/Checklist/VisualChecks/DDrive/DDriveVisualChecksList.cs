using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive
{
    /// <summary>
    /// The visual check items of the dDrive (see VisualChecksBaseList, which holds the items by the name of this type).
    /// </summary>
    public class DDriveVisualChecksList : VisualChecksBaseList, IDDriveVisualChecksList
    {
    }
}
