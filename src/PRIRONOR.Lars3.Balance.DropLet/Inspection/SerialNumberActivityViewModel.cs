using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Inspection
{
  /// <summary>
  /// Serial number activity view model implementation
  /// for the Droplet version
  /// </summary>
  public class SerialNumberActivityViewModel : SerialNumberBaseActivityViewModel
  {
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="SerialNumberActivityViewModel"/> class.
    /// </summary>
    public SerialNumberActivityViewModel( SerialNumberActivity activity, IEventNotifier eventNotifier ) : 
      base (activity, eventNotifier)
    {
    }
    #endregion

    /// <summary>
    /// Default instruction text for current activity
    /// </summary>
    public override Instruction Instruction
    {
      get
      {
        // Only Downloading gets a DropLet-specific text, because that state is entered straight
        // after the mode switch; every other state keeps the base instruction.
        switch (Activity.State)
        {
          case SerialNumberState.Downloading:
            return new Instruction(Text.SwitchingToUserModeInstruction);
        }
        return base.Instruction;
      }
    }
  }
}
