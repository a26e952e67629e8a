/*
 * Contract for a titled list of checklist test items that also creates the option arrays passed to
 * its items.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    public interface ITestList : IUniqueExtension
    {
        string Title { get; }
        IEnumerable<IChecklistTestItem> TestList { get; }

        IChecklistItemOption[] CreateOptions();
    }
}
