/*
 * Supplies the fixed manual inspection list for a burette: four lettered items, each offered the
 * same pass, fail and not-available answers that map to executor results. Every call to
 * CreateOptions builds new option objects, so the items never share answer instances, and Options
 * hands out a fresh copy on each read.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette
{
    public class BuretteChecklist : IBuretteChecklist
    {
        /// <summary>
        /// Localisation key for the heading, which ShowTitle reports as not to be shown.
        /// </summary>
        public string TitleNameKey => "Aquarius:Instrument";

        public bool ShowTitle => false;

        /// <summary>
        /// The glass cylinder, piston, valve head and tubes of the burette; built once, so the
        /// answers given stay with the items.
        /// </summary>
        public IEnumerable<IChecklistItem> Checklist { get; } = new IChecklistItem[]
        {
            new ChecklistItem("A)", "", "Aquarius:GlassCylinderHasNoDamage", CreateOptions()),
            new ChecklistItem("B)", "", "Aquarius:PistonHasNoDamage", CreateOptions()),
            new ChecklistItem("C)", "", "Aquarius:ValueHeadHasNoDamage", CreateOptions()),
            new ChecklistItem("D)", "", "Aquarius:TubesHaveNoDamage", CreateOptions())
        };

        /// <summary>
        /// Built anew on each read, so changes made to the returned array do not reach the items in
        /// Checklist.
        /// </summary>
        public IChecklistItemOption[] Options => CreateOptions();
        
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Passed },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.Failed },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.NotAvailable }
            };
        }
    }
}
