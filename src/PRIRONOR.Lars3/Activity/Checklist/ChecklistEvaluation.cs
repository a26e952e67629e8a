using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  /// <summary>
  /// Answers and results of a list of checklist items, shared by the checklist activities.
  /// </summary>
  internal static class ChecklistEvaluation
  {
    /// <summary>
    /// True when every editable item that has options has one of them checked.
    /// </summary>
    public static bool AllItemsAnswered(IEnumerable<IChecklistItem> checklist)
    {
      return (checklist ?? Enumerable.Empty<IChecklistItem>())
        .Where(item => item.IsEditable && item.Options != null && item.Options.Any())
        .All(item => item.Options.Any(option => option.IsChecked));
    }

    public static bool AnyOptionChecked(IEnumerable<IChecklistItem> checklist)
    {
      return (checklist ?? Enumerable.Empty<IChecklistItem>())
        .Any(item => item.Options != null && item.Options.Any(option => option.IsChecked));
    }

    /// <summary>
    /// The worst result of the checked options: Failed before Attention; NotAvailable when every
    /// answer is not available; otherwise, also without any answer, Passed.
    /// </summary>
    public static ExecutorResult GetResult(IEnumerable<IChecklistItem> checklist)
    {
      var results = (checklist ?? Enumerable.Empty<IChecklistItem>())
        .Where(item => item.Options != null)
        .Select(item => item.Options.FirstOrDefault(option => option.IsChecked))
        .Where(option => option != null)
        .Select(option => option.RelatedResult)
        .ToList();
      return Combine(results);
    }

    public static ExecutorResult Combine(IList<ExecutorResult> results)
    {
      if (results.Contains(ExecutorResult.Failed))
      {
        return ExecutorResult.Failed;
      }
      if (results.Contains(ExecutorResult.Attention))
      {
        return ExecutorResult.Attention;
      }
      if (results.Count > 0 && results.All(result => result == ExecutorResult.NotAvailable))
      {
        return ExecutorResult.NotAvailable;
      }
      return ExecutorResult.Passed;
    }

    /// <summary>
    /// Options of one item are exclusive: checking one unchecks the others of its item.
    /// </summary>
    public static void UncheckOtherOptions(IEnumerable<IChecklistItem> checklist, IChecklistItemOption checkedOption)
    {
      var item = (checklist ?? Enumerable.Empty<IChecklistItem>())
        .FirstOrDefault(i => i.Options != null && i.Options.Contains(checkedOption));
      if (item == null)
      {
        return;
      }
      foreach (var option in item.Options.Where(o => !ReferenceEquals(o, checkedOption) && o.IsChecked))
      {
        option.IsChecked = false;
      }
    }
  }
}
