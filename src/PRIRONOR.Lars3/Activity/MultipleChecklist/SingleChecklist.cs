using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
  /// <summary>
  /// One section of a multiple checklist, built from a group of checklist items, with the names
  /// and column titles it carries into the report.
  /// </summary>
  public class SingleChecklist : ObservableObject, ISingleBaseChecklist
  {
    private readonly IChecklistItems _checklistItems;

    /// <param name="tableIdForReport">Id of the section's table in the report</param>
    /// <param name="checklistItems">The items and their options</param>
    /// <param name="column1TitleForReport">Title of the first report column; empty for the default</param>
    /// <param name="column2TitleForReport">Title of the second report column; empty for the default</param>
    /// <param name="sectionNameKey">Translation key of the section name</param>
    /// <param name="sectionName">Section name shown</param>
    /// <param name="isExpanded">Whether the section is shown expanded</param>
    public SingleChecklist(string tableIdForReport, IChecklistItems checklistItems, string column1TitleForReport, string column2TitleForReport,
      string sectionNameKey, string sectionName, bool isExpanded)
    {
      _checklistItems = checklistItems;
      TableIdForReport = tableIdForReport;
      Column1TitleForReport = column1TitleForReport ?? "";
      Column2TitleForReport = column2TitleForReport ?? "";
      SectionNameKey = sectionNameKey;
      SectionName = sectionName;
      IsExpanded = isExpanded;

      foreach (var option in AllOptions)
      {
        option.PropertyChanged += Option_PropertyChanged;
      }
    }

    public IEnumerable<IChecklistItem> Checklist
    {
      get { return _checklistItems.Checklist; }
    }

    public IEnumerable<IChecklistItemOption> ChecklistOptions
    {
      get { return _checklistItems.Options; }
    }

    public bool IsExpanded { get; }

    public string SectionName { get; }

    public string SectionNameKey { get; }

    public string Title
    {
      get { return LocalizationManager.Translate(TitleNameKey); }
    }

    public string TitleNameKey
    {
      get { return _checklistItems.TitleNameKey; }
    }

    public bool ShowTitle
    {
      get { return _checklistItems.ShowTitle; }
    }

    public string TableIdForReport { get; }

    public string Column1TitleForReport { get; }

    public string Column2TitleForReport { get; }

    public bool HasUnsavedData
    {
      get { return ChecklistEvaluation.AnyOptionChecked(Checklist); }
    }

    public bool CanFinish
    {
      get { return ChecklistEvaluation.AllItemsAnswered(Checklist); }
    }

    /// <summary>
    /// The items are shared, so a reset unchecks their options in place.
    /// </summary>
    public void Reset()
    {
      foreach (var option in AllOptions)
      {
        option.IsChecked = false;
      }
    }

    public ExecutorResult GetExecutorResult()
    {
      return ChecklistEvaluation.GetResult(Checklist);
    }

    private IEnumerable<IChecklistItemOption> AllOptions
    {
      get { return (Checklist ?? Enumerable.Empty<IChecklistItem>()).SelectMany(item => item.Options ?? new IChecklistItemOption[0]).ToList(); }
    }

    private void Option_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      var option = sender as IChecklistItemOption;
      if (option != null && option.IsChecked)
      {
        ChecklistEvaluation.UncheckOtherOptions(Checklist, option);
      }
      RaisePropertyChanged(nameof(CanFinish));
      RaisePropertyChanged(nameof(HasUnsavedData));
    }
  }
}
