/*
 * An empty DPump cleaning list whose content comes from the cleaning base list.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.DPump
{
    /// <summary>
    /// Adds only the DPump list interface on top of the base list.
    /// </summary>
    public class DPumpCleaningList : CleaningBaseList, IDPumpCleaningList
    {
        
    }
}
