/*
 * An empty DDrive cleaning list whose content all comes from the cleaning base list.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DDrive
{
    public class DDriveCleaningList : CleaningBaseList, IDDriveCleaningList
    {
        
    }
}
