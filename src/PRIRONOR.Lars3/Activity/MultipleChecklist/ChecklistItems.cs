/*
 * Plain mutable holder for a checklist. It stores a title key with a flag for showing it, the
 * items, and the options offered for them.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
    public class ChecklistItems : IChecklistItems
    {
        public string TitleNameKey { get; set; }

        public bool ShowTitle { get; set; }

        public IEnumerable<IChecklistItem> Checklist { get; set; }

        public IChecklistItemOption[] Options { get; set; }
    }
}
