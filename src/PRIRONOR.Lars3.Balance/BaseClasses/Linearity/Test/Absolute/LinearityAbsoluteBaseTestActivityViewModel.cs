/*
 * Turns the absolute activity's state into the on-screen instruction and the pan image showing how
 * many weights to place. Instruction is computed on every read: a pending error instruction first,
 * then load text for the load states, otherwise the base instruction. When the activity reports a
 * change of State or ErrorState, the handler re-queries the commands, may recompute the cached pan
 * image and raises change notifications so the view reads the new values. Every other property
 * change goes to the base handler.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Absolute
{
    /// <summary>
    /// View model for the absolute test. It adds load instructions and the pan image that shows how
    /// many weights to place.
    /// </summary>
    public class LinearityAbsoluteBaseTestActivityViewModel : LinearityBaseTestActivityViewModel
    {
        /// <summary>
        /// Holds the image last computed by DetermineInstructionPanImage; InstructionPanImage
        /// returns it without recomputing.
        /// </summary>
        private PanImage _instructionPanImage;

        public override Instruction Instruction
        {
            get
            {
                // A pending error instruction always takes precedence over the one for the current
                // state.
                Instruction errorInstruction = InstructionErrorState;
                if (errorInstruction != null)
                {
                    return errorInstruction;
                }
                switch (Activity.State)
                {
                    // The target load comes from TestWeightStepLoad, the result's WeightRange,
                    // shown in DisplayUnit. With a 50 g test weight, once the zero step is
                    // recorded the target becomes 50 g, then 100 g. This state adds the prompt to
                    // click next.
                    case LinearityTestState.AwaitingTestWeightTakeoverRequest:
                        return
                            new Instruction(string.Format(Text.PlaceTestWeightCenterPan,
                                ((LinearityAbsoluteBaseTestActivity)Activity).TestWeightStepLoad.ToString(DisplayUnit, true), Weighing.UnitMethods.LocaleInvariantAbbreviation(DisplayUnit)),
                                Text.ClickNextToTakeWeightInstruction, InstructionCharacter.Tare);

                    // While taring, only a text instruction is shown, with no second line or
                    // character.
                    case LinearityTestState.Taring:
                        return
                            new Instruction(Text.TaringInstruction);

                    // Same target text as the takeover state, but without the click-next prompt.
                    case LinearityTestState.AwaitingTestWeightLoad:
                        return
                            new Instruction(string.Format(Text.PlaceTestWeightCenterPan,
                                ((LinearityAbsoluteBaseTestActivity)Activity).TestWeightStepLoad.ToString(DisplayUnit, true), Weighing.UnitMethods.LocaleInvariantAbbreviation(DisplayUnit)), InstructionCharacter.Tare);

                    default:
                        return
                            base.Instruction;
                }
            }  
        }

        public LinearityAbsoluteBaseTestActivityViewModel(LinearityAbsoluteBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager) 
            : base(activity, eventNotifier, mediaManager) { }

        #region Implementing virtual methods

        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Both names share one branch because either can change the instruction and which
                // commands are allowed.
                case "State":
                case "ErrorState":
                    // Re-querying CanExecute lets the buttons follow the new state or error.
                    ProceedCommand.RaiseCanExecuteChanged();
                    UndoCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    // The pan image is recomputed only in these states, so in other states it
                    // keeps its last value.
                    if (Activity.State == LinearityTestState.AwaitingTestWeightLoad || Activity.State == LinearityTestState.AwaitingTestWeightTakeoverRequest ||
                        Activity.State == LinearityTestState.AwaitingPreloadMove || Activity.State == LinearityTestState.AwaitingPreload ||
                        Activity.State == LinearityTestState.TareAfterPreload || Activity.State == LinearityTestState.AwaitingPreloadWeightTakeoverRequest ||
                        Activity.State == LinearityTestState.AwaitingSettingsConfirmation || Activity.State == LinearityTestState.AwaitingPanEmptyConfirmation)
                    {
                        _instructionPanImage = DetermineInstructionPanImage();
                        RaisePropertyChanged("InstructionPanImage");
                    }
                    // These are raised after the pan image is updated, and raised on every State
                    // or ErrorState change, even if the values are equal.
                    RaisePropertyChanged("Instruction");
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("ProceedLabel");
                    RaisePropertyChanged("SettingsVisible");
                    RaisePropertyChanged("MeasurementVisible");
                    break;

                default:
                    // Any other property name is left to the base view model.
                    base._activity_PropertyChanged(sender, e);
                    break;
            }
        }
        #endregion
        public PanImage InstructionPanImage => _instructionPanImage;

        /// <summary>
        /// Measurement number 1 is the empty pan, so number n calls for n−1 weights. Numbers above
        /// 8 fall back to the empty-pan image.
        /// </summary>
        protected virtual PanImage DetermineInstructionPanImage()
        {
            // Numbers start at 1 for the zero-load step, so a step's number minus one is the count
            // of weights on the pan. Number 3 has a load of twice the test weight and shows two
            // weights.
            switch (Activity.LinTestResult.CurrentMeasurement.Number)
            {
                case 2:
                    return PanImage.OneWeight_Green_Abs;
                case 3:
                    return PanImage.TwoWeights_Green_Abs;
                case 4:
                    return PanImage.ThreeWeights_Green_Abs;
                case 5:
                    return PanImage.FourWeights_Green_Abs;
                case 6:
                    return PanImage.FiveWeights_Green_Abs;
                case 7:
                    return PanImage.SixWeights_Green_Abs;
                case 8:
                    return PanImage.SevenWeights_Green_Abs;
                default:
                    // Number 1, the empty-pan step, lands here too.
                    return PanImage.EmptyPan;
            }
        }
    }
}
