/*
 * IChecklistItems is a titled group of checklist items that share one option set, and
 * IMultipleBaseChecklist gathers such groups; both extend IUniqueExtension.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
  public interface IChecklistItems : IUniqueExtension
  {
    string TitleNameKey { get; }

    bool ShowTitle { get; }

    IEnumerable<IChecklistItem> Checklist { get; }

    IChecklistItemOption[] Options { get; }
  }

  public interface IMultipleBaseChecklist : IUniqueExtension
  {
    IEnumerable<IChecklistItems> ChecklistList { get; }
  }
}
