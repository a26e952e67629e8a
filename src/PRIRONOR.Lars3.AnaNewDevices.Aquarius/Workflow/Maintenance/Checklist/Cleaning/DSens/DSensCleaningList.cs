using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DSens
{
    /// <summary>
    /// The cleaning items of the dSens sensor (see CleaningBaseList, which holds the items by the name of this type).
    /// </summary>
    public class DSensCleaningList : CleaningBaseList, IDSensCleaningList
    {
    }
}
