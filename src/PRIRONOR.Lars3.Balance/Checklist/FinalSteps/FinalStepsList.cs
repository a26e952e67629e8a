/*
 * Supplies the fixed eight-step final-steps checklist, A) to H), which FinalStepsActivity copies
 * into its items on each reset. The items have no per-item result options, and FinalStepsActivity
 * reports no checklist options.
 */
namespace PRIRONOR.Lars3.Balance.Checklist.FinalSteps
{
    using System.Collections.Generic;

    using PRIRONOR.Lars3.Activity.Checklist;

    /// <summary>
    /// Class FinalStepsList.
    /// </summary>
    public class FinalStepsList : IFinalStepsList, IUniqueExtension
    {
        /// <summary>
        /// Gets the checklist.
        /// </summary>
        /// <value>The checklist.</value>
        public IEnumerable<IChecklistItem> Checklist
        {
            // Every read builds new item instances, so anything set on items from one read does
            // not show on another read; FinalStepsActivity reads this once per reset.
            get
            {
                // Each item gets only a label, a name and a text key; FinalStepsActivity writes
                // just each text key into its record as a single-column parameter.
                return new[]
                           {
                               new ChecklistItem(
                                   "A)",
                                   "EnsureBalanceIsInCustomerMode",
                                   "Balance:EnsureBalanceIsInCustomerMode"),
                               new ChecklistItem(
                                   "B)",
                                   "RemoveAllItemsFromWeighingPan",
                                   "Balance:RemoveAllItemsFromWeighingPan"),
                               new ChecklistItem(
                                   "C)",
                                   "ConfirmInstrumentIsCleanAndReadyForUse",
                                   "Balance:ConfirmInstrumentIsCleanAndReadyForUse"),
                               new ChecklistItem(
                                   "D)",
                                   "ConfirmWorkAreaIsClean",
                                   "Balance:ConfirmWorkAreaIsClean"),
                               new ChecklistItem("E)", "ZeroOrTareUnit", "Balance:ZeroOrTareUnit"),
                               new ChecklistItem(
                                   "F)",
                                   "ApplyServiceSticker",
                                   "Balance:ApplyServiceSticker"),
                               new ChecklistItem(
                                   "G)",
                                   "InformSupervisorAboutDeviations",
                                   "Balance:InformSupervisorAboutDeviations"),
                               new ChecklistItem(
                                   "H)",
                                   "CompleteServiceReport",
                                   "Balance:CompleteServiceReport")
                           };
            }
        }
    }
}
