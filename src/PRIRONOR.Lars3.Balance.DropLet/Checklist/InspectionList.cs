/*
 * Supplies the DropLet inspection checklist through IInspectionList: five items, A) to E), with
 * DropLet text keys, each with its own three-option array from CreateOptions. The options use
 * literal Balance text keys. The Fail and NA options map to Failed and NotAvailable.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Checklist.Inspection;

namespace PRIRONOR.Lars3.Balance.DropLet.Checklist
{
    /// <summary>
    /// Stateless. Every read of Checklist returns freshly built items.
    /// </summary>
    public class InspectionList : IInspectionList, IUniqueExtension
    {
        /// <summary>
        /// Each read calls CreateOptions once per item, so five separate option arrays are made and
        /// no two items share an option object.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist => new[]
                                                         {
                                                             new ChecklistItem("A)", "CheckHousing", "DropLet:CheckHousing", CreateOptions(), true, null),
                                                             new ChecklistItem("B)", "CheckDraftCover", "DropLet:CheckDraftCover", CreateOptions(), true, null),
                                                             new ChecklistItem("C)", "VesselAndVesselLid", "DropLet:VesselAndVesselLid", CreateOptions(), true, null),
                                                             new ChecklistItem("D)", "VesselSupport", "DropLet:VesselSupport", CreateOptions(), true, null),
                                                             new ChecklistItem("E)", "AcDcAdapter", "DropLet:AcDcAdapter", CreateOptions(), true, null)
                                                         };

        /// <summary>
        /// Public and per-instance. Every call returns a new three-element array ordered pass,
        /// fail, not applicable.
        /// </summary>
        public IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
                       {
                           new ChecklistItemOption()
                               {
                                   Name = "Balance:ChecklistResultPass"
                               },
                           new ChecklistItemOption()
                               {
                                   Name = "Balance:ChecklistResultFail",
                                   RelatedResult = ExecutorResult.Failed
                               },
                          new ChecklistItemOption()
                              {
                                  Name = "Balance:NA",
                                  RelatedResult = ExecutorResult.NotAvailable
                              }
                       };
        }
    }
}
