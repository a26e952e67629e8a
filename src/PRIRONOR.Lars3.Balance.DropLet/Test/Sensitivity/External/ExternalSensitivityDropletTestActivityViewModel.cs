/*
 * View model for the external DropLet sensitivity test. It subscribes to the activity's property
 * and issue changes. When state or error state changes, it refreshes commands and the
 * state-dependent properties. It maps weighing updates to the result properties. Its instruction
 * shows the unit error first, then custom settings confirmation text.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.DropLet.Test.Sensitivity.External
{
  public class ExternalSensitivityDropletTestActivityViewModel : SensitivityTestBaseActivityViewModel
  {
    private readonly ObservableCollection<string> _cmbNominalWeight;

    public ObservableCollection<string> CmbNominalWeight => _cmbNominalWeight;

    protected override string TestWeight => ConventionalWeight;

    public bool MeasurementsVisibleNoError => MeasurementVisible && ErrorState == ErrorState.None;

    /// <summary>
    /// Reset is blocked while the test is initializing, testing, exiting or in error.
    /// </summary>
    public override bool CanReset()
    {
      return Activity.State != SensitivityState.Initializing && Activity.State != SensitivityState.Testing &&
             Activity.State != SensitivityState.Exiting && Activity.State != SensitivityState.Error;
    }

    public ExternalSensitivityDropletTestActivityViewModel( ExternalSensitivityDropletTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
      :base( activity, eventNotifier, mediaManager)
    {
      _cmbNominalWeight = new ObservableCollection<string> { "1", "10" };

      // Both handlers are attached in the constructor and never detached here, so the view model
      // stays subscribed as long as the activity raises events.
      Activity.PropertyChanged += _activity_PropertyChanged;
      ((INotifyCollectionChanged)Activity.Issues).CollectionChanged += SensitivityTestBaseActivityViewModel_CollectionChanged;
    }

    /// <summary>
    /// Maps activity property names to the view model properties and commands that depend on them.
    /// Names not listed are ignored.
    /// </summary>
    private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "State":
        case "ErrorState":
        {
          // Command availability depends on the activity state, for example CanReset, so every
          // command is re-evaluated on a state or error change.
          ProceedCommand.RaiseCanExecuteChanged();
          UndoCommand.RaiseCanExecuteChanged();
          ResetCommand.RaiseCanExecuteChanged();
          RepeatCommand.RaiseCanExecuteChanged();

          RaisePropertyChanged("Instruction");
          RaisePropertyChanged("Name");
          RaisePropertyChanged("ProceedLabel");
          RaisePropertyChanged("ReferenceWeight");
          RaisePropertyChanged("CanChangeRefWeightConventional");
          RaisePropertyChanged("CanChangeToleranceWeight");
          RaisePropertyChanged("CanChangeIsUsingZeroReading");
          RaisePropertyChanged("SettingsVisible");
          RaisePropertyChanged("MeasurementVisible");
          // Raising these lets views update visibility flags and the derived
          // MeasurementsVisibleNoError when the state changes.
          RaisePropertyChanged("MeasurementsVisibleNoError");
          RaisePropertyChanged("ResultsVisible");
        } break;
        case "Name":
        {
          RaisePropertyChanged("Name");
        } break;
        case "ReferenceWeight":
        {
          RaisePropertyChanged("ReferenceWeight");
        } break;
        case "EmptyPanWeighing":
        {
          // The empty pan reading feeds only the value without the reference weight.
          RaisePropertyChanged("WithoutRefWeight");
        } break;
        case "TestWeightWeighing":
        {
          // A test weight reading changes the weighed value and every figure derived from it, so
          // all of them are raised together.
          RaisePropertyChanged("WithRefWeight");
          RaisePropertyChanged("Difference");
          RaisePropertyChanged("Deviation");
          RaisePropertyChanged("Timestamp");
          RaisePropertyChanged("TestResult");
        } break;
      }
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
        // An unit error or base error instruction wins over the state text.
        Instruction errorInstruction = InstructionErrorState;

        if ( errorInstruction != null)
        {
          return errorInstruction;
        }

        switch ( Activity.State)
        {
          case SensitivityState.ConfirmTestSettings:
          {
            // Unlike the repeatability view, this fills the placement text with ReferenceWeight
            // and applies only in ConfirmTestSettings.
            var gramInstruction = Text.ConfirmTestSettingsInstruction + " " +  string.Format(Properties.DropLetText.PlaceTestPanAndDraftShield, ( ReferenceWeight + " " + UnitMethods.LocaleInvariantAbbreviation(DisplayUnit) ));
            return new Instruction(gramInstruction, Text.ClickStartInstruction );
          }
          default:
            return base.Instruction;
        }
      }
    }
  }
}
