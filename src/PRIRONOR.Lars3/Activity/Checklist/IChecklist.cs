using System.ComponentModel;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  /// <summary>
  /// One line of a checklist: an index, an identifier, localized text and its answer options.
  /// </summary>
  public interface IChecklistItem
  {
    string Index { get; }

    string Identifier { get; }

    string Text { get; }

    string TextKey { get; }

    IChecklistItemOption[] Options { get; }

    bool IsEditable { get; set; }

    /// <summary>
    /// translation key for instruction text
    /// should be overdriven if the instruction is changing
    /// </summary>
    string Instruction { get; }
  }
  
  /// <summary>
  /// An answer option. RelatedResult is the result the option stands for.
  /// </summary>
  public interface IChecklistItemOption : INotifyPropertyChanged
  {
    string Name { get; }
    string NameKey { get; }

    bool IsChecked { get; set; }

    ExecutorResult RelatedResult { get; }
  }
}
