/*
 * One selectable answer of a checklist item; IsChecked raises a change only when its value really
 * changes. RelatedResult defaults to Passed.
 */
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  public class ChecklistItemOption : ObservableObject, IChecklistItemOption
  {
    private string _name;
    private bool _isChecked;

    public string Name
    {
      get { return _name; }
      set
      {
        // The translation is stored when the name is set, so it does not follow a later language
        // change; NameKey keeps the key.
        _name = LocalizationManager.Translate(value);
        NameKey = value;
      }
    }

    public string NameKey { get; private set; }

    public bool IsChecked
    {
      get { return _isChecked; }
      set
      {
        if (value != _isChecked)
        {
          _isChecked = value;
          RaisePropertyChanged("IsChecked");
        }
      }
    }

    public ExecutorResult RelatedResult { get; set; } = ExecutorResult.Passed;

  }
}
