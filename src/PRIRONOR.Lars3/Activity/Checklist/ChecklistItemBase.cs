/*
 * Holds one checklist line: its position, identifier, text key and options. The display text is
 * translated from TextKey on each read, so it follows the current language. A null instruction is
 * stored as an empty string, so Instruction is never null.
 */
using PRIRONOR.Lars3.Localization;

namespace PRIRONOR.Lars3.Activity.Checklist
{
  public abstract class ChecklistItemBase : IChecklistItem
  {
    public string Index { get; }

    public string Identifier { get; }

    public bool IsEditable { get; set; }

    public string Text
    {
      get { return LocalizationManager.Translate(TextKey); }
    }

    public string TextKey { get; }
    
    public string Instruction { get; }

    public IChecklistItemOption[] Options { get; }

    public ChecklistItemBase(string index, string identifier, string textKey, IChecklistItemOption[] options, bool isEditable = true, string instruction = null)
    {
      Index = index;
      Identifier = identifier;
      TextKey = textKey;
      Options = options;
      IsEditable = isEditable;
      Instruction = instruction;

      if (Instruction == null)
      {
        Instruction = string.Empty;
      }
    }
  }
}
