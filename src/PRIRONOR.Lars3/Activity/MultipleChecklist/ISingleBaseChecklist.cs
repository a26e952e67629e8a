/*
 * Describes one checklist section: its items and shared options, titles with their text keys, and
 * the report table id and column titles, together with Reset, unsaved-data state, an overall
 * result and whether it can finish.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRIRONOR.Lars3.Activity.MultipleChecklist
{
  public interface ISingleBaseChecklist : INotifyPropertyChanged
  {
    // Content

    IEnumerable<IChecklistItem> Checklist { get; }

    IEnumerable<IChecklistItemOption> ChecklistOptions { get; }

    bool IsExpanded { get; }

    string SectionName { get; }

    string SectionNameKey { get; }

    string Title { get; }

    string TitleNameKey { get; }

    bool ShowTitle { get; }
    string TableIdForReport { get; }

    // Methods

    void Reset();

    string Column1TitleForReport { get; }

    string Column2TitleForReport { get; }

    bool HasUnsavedData { get; }

    ExecutorResult GetExecutorResult();

    bool CanFinish { get; }
  }
}
