using PRIRONOR.Calralio.Activity;
using PRIRONOR.Calralio.Activity.Checklist;
using PRIRONOR.Calralio.Activity.MultipleChecklist;
using PRIRONOR.Calralio.AnaNewDevices.CommonBaseClasses;

namespace PRIRONOR.Calralio.AnaNewDevices.Aquarius.Test.Burette
{
    /// <summary>
    /// Supplies the pass, fail and not applicable choices for the manual burette checklist.
    /// </summary>
    public class BuretteChecklist : IBuretteChecklist
    {
        public string TitleNameKey => "Aquarius:Instrument";

        public bool ShowTitle => false;

        /// <summary>
        /// A new array is built on every read, so callers never share or change one common set of
        /// options.
        /// </summary>
        public IChecklistItemOption[] Options => CreateOptions();
        
        private static IChecklistItemOption[] CreateOptions()
        {
            return new IChecklistItemOption[]
            {
                new ChecklistItemOption { Name = "Balance:ChecklistResultPass", RelatedResult = ExecutorResult.Clear },
                new ChecklistItemOption { Name = "Balance:ChecklistResultFail", RelatedResult = ExecutorResult.ErrorOccurred },
                new ChecklistItemOption { Name = "Balance:NA", RelatedResult = ExecutorResult.Unknown }
            };
        }
    }
}
