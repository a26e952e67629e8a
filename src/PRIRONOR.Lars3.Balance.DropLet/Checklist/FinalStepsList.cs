/*
 * Supplies the DropLet variant's final-steps checklist through IFinalStepsList: six fixed items
 * labelled A) to F), each built with an empty option array, so none of them carries answer choices
 * of its own. The first item uses a DropLet text key and the other five reuse Balance keys.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Checklist.FinalSteps;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// Holds no fields, so every instance yields the same list.
    /// </summary>
    public class FinalStepsList : IFinalStepsList, IUniqueExtension
    {
        /// <summary>
        /// Expression-bodied getter: each read builds a new array and new item objects, so anything
        /// set on items from one read is not seen on the next.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist => new[]
                                                            {
                                                                new ChecklistItem("A)", "CheckAllItemsAreInPlace", "DropLet:CheckAllItemsAreInPlace", new IChecklistItemOption[0], true, null),
                                                                new ChecklistItem("B)", "ConfirmInstrumentIsCleanAndReadyForUse", "Balance:ConfirmInstrumentIsCleanAndReadyForUse", new IChecklistItemOption[0], true, null),
                                                                new ChecklistItem("C)", "ConfirmWorkAreaIsClean", "Balance:ConfirmWorkAreaIsClean", new IChecklistItemOption[0], true, null),
                                                                new ChecklistItem("D)", "ApplyServiceSticker", "Balance:ApplyServiceSticker", new IChecklistItemOption[0], true, null),
                                                                new ChecklistItem("E)", "InformSupervisorAboutDeviations", "Balance:InformSupervisorAboutDeviations", new IChecklistItemOption[0], true, null),
                                                                new ChecklistItem("F)", "CompleteServiceReport", "Balance:CompleteServiceReport", new IChecklistItemOption[0], true, null),
                                                            };
    }
}
