using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.MainDevice
{
    /// <summary>
    /// The cleaning items of the titrator (main device) (see CleaningBaseList, which holds the items by the name of this type).
    /// </summary>
    public class MainDeviceCleaningList : CleaningBaseList, IMainDeviceCleaningList
    {
    }
}
