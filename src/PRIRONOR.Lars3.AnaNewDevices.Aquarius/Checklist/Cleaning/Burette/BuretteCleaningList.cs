/*
 * Declares a list type that adds no members of its own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ModuleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Checklist.Cleaning.Burette
{
    /// <summary>
    /// Its interface is the only addition to CleaningBaseList.
    /// </summary>
    public class BuretteCleaningList : CleaningBaseList, IBuretteCleaningList
    {
        
    }
}
