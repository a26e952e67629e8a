using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Balance.Checklist.Inspection
{
    /// <summary>
    /// The steps and answer options of the inspection checklist; a balance family can supply its
    /// own list.
    /// </summary>
    public interface IInspectionList
    {
        IEnumerable<IChecklistItem> Checklist { get; }

        IChecklistItemOption[] CreateOptions();
    }
}
