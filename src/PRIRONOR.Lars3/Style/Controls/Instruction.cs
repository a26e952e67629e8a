namespace PRIRONOR.Lars3.Style.Controls
{
  /// <summary>
  /// The symbol shown beside an instruction.
  /// </summary>
  public enum InstructionCharacter
  {
    None, ActionRequired, Alert, ArrowHeadLeft, Attention, AttentionFilled, BalanceRed, Cancel, Caution, Check, CheckMark,
    CheckboxChecked, Checked, Checkmark, ConnectionError, Danger, Error, Event, Excalamation, Exclamation, ExclamationPoint,
    Failed, Good, Green, HeavyExclamationMark, Info, Information, Instrument, Lock, NOK, Negative, Notice, OK, Orange,
    Passed, PersonWithProblem, Positive, Problem, Recover, Red, Required, Speech, Stop, StopError, StopSign, Success,
    SymbolWarning, Tare, Warning, WarningChar, X, Yen, correction
  }

  /// <summary>
  /// What an activity tells the user to do now: the text, the action that goes on, and a symbol.
  /// </summary>
  public class Instruction
  {
    public Instruction(string text, string action = null, InstructionCharacter character = InstructionCharacter.None)
    {
      Text = text;
      Action = action;
      Character = character;
    }

    public Instruction(string text, InstructionCharacter character) : this(text, null, character)
    {
    }

    public string Text { get; }

    public string Action { get; }

    public InstructionCharacter Character { get; }
  }
}
