/*
 * View model for the external DropLet repeatability test. It adds a fixed nominal weight list and
 * a unit error message shown before the normal instructions. It rewrites the settings confirmation
 * text and raises MeasurementsVisibleNoError when the activity's State or ErrorState changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Test.Repeatability.External
{
  public class ExternalRepeatabilityDropletTestActivityViewModel : ExternalRepeatabilityBaseTestActivityViewModel
  {
    /// <summary>
    /// Offers only the fixed choices "1" and "10".
    /// </summary>
    private readonly ObservableCollection<string> _cmbNominalWeight = new ObservableCollection<string> { "1", "10" };
    public ObservableCollection<string> CmbNominalWeight => _cmbNominalWeight;
    /// <summary>
    /// This is a derived value, so it changes only when the handler below raises it.
    /// </summary>
    public bool MeasurementsVisibleNoError => MeasurementsVisible && ErrorState == ErrorState.None;

    public override bool SopTestProceduresLinkVisible => false;

    public ExternalRepeatabilityDropletTestActivityViewModel( ExternalRepeatabilityDropletTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
      : base( activity, eventNotifier, mediaManager)
    {
    }

    protected override Instruction InstructionErrorState
    {
      get
      {
        if ( ErrorState == ErrorState.UnitNotSetToKilogram)
        {
          return new Instruction( Text.UnitDefinedInDsmNotG, Text.UnitDefinedInDsmNotG_SetToG_StartAgain, InstructionCharacter.Error);
        }

        return base.InstructionErrorState;
      }
    }

    public override Instruction Instruction
    {
      get
      {
        // An error instruction, such as the unit error, takes precedence over any state-based
        // text.
        Instruction errorInstruction = InstructionErrorState;

        if (errorInstruction != null)
        {
          return errorInstruction;
        }

        switch (Activity.State)
        {
          case RepeatabilityState.Initializing:
          case RepeatabilityState.ConfirmTestSettingsModified:
          {
            // The test weight and the unit abbreviation fill the placement text. For example, a
            // test weight of 10 gives "10" followed by the display unit's abbreviation.
            var gramInstruction = Text.ConfirmTestSettingsInstruction + " " + string.Format(Properties.DropLetText.PlaceTestPanAndDraftShield,( TestWeight + " " + UnitMethods.LocaleInvariantAbbreviation(DisplayUnit)));
            return new Instruction(gramInstruction, Text.ClickStartInstruction);
          }
          default:
            return base.Instruction;
        }
      }
    }

    protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "State":
        case "ErrorState":
          {
            // The derived flag is raised here, and the base handler then handles the same event.
            RaisePropertyChanged("MeasurementsVisibleNoError");
          }
          break;
      }

      base._activity_PropertyChanged(sender, e);
    }
  }
}
