namespace PRIRONOR.Lars3.Activity.Checklist
{
  /// <summary>
  /// Concrete checklist item with no behaviour beyond the base. Without options it is an
  /// instruction line that needs no answer.
  /// </summary>
  public class ChecklistItem : ChecklistItemBase
  {
    public ChecklistItem(string index, string identifier, string textKey, IChecklistItemOption[] options = null, bool isEditable = true, string instruction = null)
      : base(index, identifier, textKey, options ?? new IChecklistItemOption[0], isEditable, instruction)
    {
    }
  }
}
