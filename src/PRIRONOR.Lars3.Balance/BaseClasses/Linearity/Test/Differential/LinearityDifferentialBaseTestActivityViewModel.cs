/*
 * Presents the differential linearity activity to the UI. It derives the instruction text and the
 * pan image from the activity's state and its current measurement, and turns activity property
 * changes into command re-queries and property notifications for bound views. It also routes the
 * Proceed button by state: confirm settings and start, send a takeover request while zeroing, or
 * fall back to the base action. The pan image is cached in a field and updated only from the
 * property change handler, so it can lag behind state changes outside the listed states.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;
using Prism.Commands;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Style.Controls;


namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential
{
    public class LinearityDifferentialBaseTestActivityViewModel : LinearityBaseTestActivityViewModel
    {
        /// <summary>
        /// Reads the activity flag, whose value is true for a balance that is not approved.
        /// </summary>
        public bool IsNotLftDevice => _activity.IsNotLftBalance;

        /// <summary>
        /// The same object passed to the base constructor, kept with the differential type so its
        /// members can be read without a cast.
        /// </summary>
        private LinearityDifferentialBaseTestActivity _activity;
        public LinearityDifferentialBaseTestActivityViewModel(LinearityDifferentialBaseTestActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
            : base(activity, eventNotifier, mediaManager)
        {
            _activity = activity;
        }

        private PanImage _instructionPanImage;
        /// <summary>
        /// Returns the cached image; reading it never recomputes the image, so a binding only sees
        /// a new image after InstructionPanImage is raised.
        /// </summary>
        public PanImage InstructionPanImage => _instructionPanImage;

        /// <summary>
        /// Measurement numbers 1 to 9 each map to a pan image; 1 without a preload shows the empty
        /// pan, and any other number shows the empty pan too.
        /// </summary>
        protected virtual PanImage DetermineInstructionPanImage()
        {
            // Measurement number n selects the images for side n-1, e.g. measurement 3 in progress
            // gives CenterGreen_Side2 and measurement 3 not yet in progress gives
            // CenterNone_Side2.
            int? measurementNr = Activity.LinTestResult.CurrentMeasurement.Number;
            if (measurementNr != null)
            {
                switch (measurementNr)
                {
                    case 1:
                        // InProgress means the preload is recorded and the test weight is next, so
                        // the green center image is shown only in that step state.
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side0
                            : PanImage.EmptyPan;
                    case 2:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side1
                            : PanImage.CenterNone_Side1;
                    case 3:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side2
                            : PanImage.CenterNone_Side2;
                    case 4:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side3
                            : PanImage.CenterNone_Side3;
                    case 5:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side4
                            : PanImage.CenterNone_Side4;
                    case 6:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side5
                            : PanImage.CenterNone_Side5;
                    case 7:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side6
                            : PanImage.CenterNone_Side6;
                    case 8:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side7
                            : PanImage.CenterNone_Side7;
                    case 9:
                        return Activity.LinTestResult.CurrentMeasurement.StepState == EnumStepState.InProgress
                            ? PanImage.CenterGreen_Side8
                            : PanImage.CenterNone_Side8;
                    default:
                        return PanImage.EmptyPan;
                }
            }
            else
            {
                return PanImage.EmptyPan;
            }
        }

        public override Instruction Instruction
        {
            get
            {
                // An error instruction takes precedence over every state instruction.
                var baseInstruction = InstructionErrorState;
                if (baseInstruction != null)
                {
                    return baseInstruction;
                }

                // States without a case here, including the empty-pan and test weight states, take
                // the base instruction.
                switch (Activity.State)
                {
                    case LinearityTestState.TareAfterPreload:
                        // Tare runs automatically in this state, so no instruction text is shown.
                        return new Instruction("");

                    case LinearityTestState.AwaitingPreloadMove:
                    case LinearityTestState.AwaitingPreload:
                        // The preload weight is shown in the display unit with its
                        // locale-invariant unit abbreviation.
                        string loadA =  ((LinearityDifferentialBaseTestActivity)Activity).PreloadStepWeight.ToString(DisplayUnit, true) + " " + Weighing.UnitMethods.LocaleInvariantAbbreviation(DisplayUnit);
                        // The preload step text is the weight in the display unit followed by a
                        // space and that unit's abbreviation, and it fills the placeholder of the
                        // instruction text.
                        return new Instruction(string.Format(Text.RemoveTestLoadPlacePreload, loadA));

                    case LinearityTestState.AwaitingPreloadWeightTakeoverRequest:
                        string loadB = ((LinearityDifferentialBaseTestActivity)Activity).PreloadStepWeight.ToString(DisplayUnit, true) + " " + Weighing.UnitMethods.LocaleInvariantAbbreviation(DisplayUnit);
                        // Same text as for placing the preload, plus a second line telling the
                        // operator to press next so the reading is taken.
                        return new Instruction(string.Format(Text.RemoveTestLoadPlacePreload, loadB), Text.ClickNextToTakeWeightInstruction);
                }

                return base.Instruction;
            }
        }

        protected override void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A change of either property re-queries the four commands' can-execute state,
                // since which buttons apply depends on the current state and error.
                case "State":
                case "ErrorState":
                    ProceedCommand.RaiseCanExecuteChanged();
                    UndoCommand.RaiseCanExecuteChanged();
                    ResetCommand.RaiseCanExecuteChanged();
                    RepeatCommand.RaiseCanExecuteChanged();
                    // The pan image is only recomputed in states where the operator is told to
                    // change the load; in other states the last image stays.
                    if (Activity.State == LinearityTestState.AwaitingTestWeightLoad ||
                        Activity.State == LinearityTestState.AwaitingTestWeightTakeoverRequest ||
                        Activity.State == LinearityTestState.AwaitingPreloadMove ||
                        Activity.State == LinearityTestState.AwaitingPreload ||
                        Activity.State == LinearityTestState.TareAfterPreload ||
                        Activity.State == LinearityTestState.AwaitingPreloadWeightTakeoverRequest ||
                        Activity.State == LinearityTestState.AwaitingSettingsConfirmation ||
                        Activity.State == LinearityTestState.AwaitingPanEmptyConfirmation)
                    {
                        // The image is computed before its change is raised, so a binding that
                        // reacts to InstructionPanImage reads the new value.
                        _instructionPanImage = DetermineInstructionPanImage();
                        RaisePropertyChanged(nameof(InstructionPanImage));
                    }
                    // Instruction and the named display properties are raised on every State or
                    // ErrorState change, whether or not the pan image changed.
                    RaisePropertyChanged(nameof(Instruction));
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("ProceedLabel");
                    RaisePropertyChanged("SettingsVisible");
                    RaisePropertyChanged("MeasurementVisible");
                    break;
                // The activity raises IsNotLftBalance; the view binds IsNotLftDevice, so the
                // change is forwarded under that name.
                case nameof(LinearityDifferentialBaseTestActivity.IsNotLftBalance):
                    RaisePropertyChanged(nameof(IsNotLftDevice));
                    break;
                default:
                    // State and ErrorState are handled fully above and are not passed on, so the
                    // base handler only sees the other property names.
                    base._activity_PropertyChanged(sender, e);
                    break;
            }
        }

        /// <summary>
        /// async void: every exception has to be caught here, as none can reach a caller.
        /// </summary>
        protected override async void Proceed()
        {
            try
            {
                // The inner catches swallow every exception from this branch, so the outer catches
                // below only see exceptions from the other two branches.
                if (Activity.State == LinearityTestState.AwaitingSettingsConfirmation)
                {
                    try
                    {
                        // Start failures are swallowed here; the activity reports its own state
                        // and error.
                        Activity.ConfirmSettings();
                        // ConfirmSettings is called before the start, so the confirm request is
                        // already set when the activity begins running.
                        await Activity.StartAsync();
                    }
                    catch (OperationCanceledException)
                    {
                        // Ignore
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }
                }
                else if (Activity.State == LinearityTestState.Zeroing)
                {
                    // In Zeroing the Proceed button sends a takeover request instead of the base
                    // proceed action.
                    Activity.TakeWeight();
                }
                else
                {
                    // Any exception raised while base.Proceed runs before its first await, or
                    // throughout if it runs synchronously, lands in the catches below.
                    base.Proceed();
                }
            }
            catch (ConnectorException)
            {
                // A lost connection is published as an event so that a reconnect can be asked for.
                EventNotifier.Publish<ConnectionRequiredEvent>(new ConnectionRequiredEvent());
            }
            catch (Exception e)
            {
                // Any other failure is only logged; nothing is rethrown, and the activity's state
                // is left as it was.
                Logger.Error(e);
            }
        }
    }
}
