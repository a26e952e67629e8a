namespace PRIRONOR.Lars3.Activity.Checklist
{
  /// <summary>
  /// Concrete checklist item with no behaviour beyond the base.
  /// </summary>
  public class ChecklistItem : ChecklistItemBase
  {
    public ChecklistItem(string index, string identifier, string textKey, IChecklistItemOption[] options, bool isEditable = true, string instruction = null)
      : base(index, identifier, textKey, options, isEditable, instruction)
    {
    }
  }
}
