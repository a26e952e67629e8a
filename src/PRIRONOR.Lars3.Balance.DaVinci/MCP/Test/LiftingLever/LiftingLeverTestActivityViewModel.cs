/*
 * Backs the lifting lever test view. Two converters turn the test step into a visibility and an
 * enabled flag. The view model exposes the activity's step, its instruction text and commands for
 * the buttons, and runs each command's activity method through Run, which does not wait, drops
 * cancellations and logs other failures. When the activity's LiftingLeverState changes, the view
 * model re-raises its own state and instruction and re-queries all four commands. Going back and
 * the two moves are offered only at the pipetting and weighing positions.
 */
using System;
using System.Windows.Data;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System.Windows;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Logging;
using Prism.Commands;

namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever {
    public class LiftingLeverStateVisibilityConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Visible only when the step in values[0] equals the step given as converter
            // parameter; values[1] is only checked for null, and at least two values are expected.
            // A value or parameter that is not a LiftingLeverState ends in Collapsed through the
            // catch.
            if (values[0] != null && values[1] != null && parameter != null) {
                try {
                    var statValue = (LiftingLeverState)values[0];
                    var compValue = (LiftingLeverState)parameter;

                    if (statValue == compValue)
                        return Visibility.Visible;

                    return Visibility.Collapsed;

                }
                catch (Exception) {

                    return Visibility.Collapsed;
                }
            }
            return Visibility.Collapsed;


        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    public class IsGridEnabledConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value != null) {
                // Returns the strings true and false, not booleans: true in every step but
                // Running, false for null. A value that is not a LiftingLeverState throws on the
                // cast.
                if ((LiftingLeverState)value != LiftingLeverState.Running)
                    return "true";

                return "false";
            }

            return "false";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// View model of the lifting lever test: Proceed takes the next step (and, with the cover
    /// mounted and the result chosen, finishes), Back returns to the pipetting position, and the
    /// changer is moved to position 12 or on by one.
    /// </summary>
    public class LiftingLeverTestActivityViewModel : ChecklistActivityViewModel {
        private static readonly ILogger Logger = new Logger();
        private readonly LiftingLeverTestActivity _activity;

        public LiftingLeverTestActivityViewModel(LiftingLeverTestActivity activity) : base(activity) {
            _activity = activity;
            ProceedBackCommand = new DelegateCommand(() => Run(_activity.ProceedBack), CanMove);
            MoveToPosTwelveCommand = new DelegateCommand(() => Run(_activity.MoveToPosTwelve), CanMove);
            MoveToNextPosCommand = new DelegateCommand(() => Run(_activity.MoveToNextPos), CanMove);
            // Only LiftingLeverState changes are forwarded, since the instruction and every
            // command's availability are read from that one property here.
            _activity.PropertyChanged += (sender, e) => {
                if (e.PropertyName != nameof(LiftingLeverTestActivity.LiftingLeverState))
                    return;
                RaisePropertyChanged(nameof(LiftingLeverState));
                RaisePropertyChanged(nameof(Instruction));
                ProceedCommand.RaiseCanExecuteChanged();
                ProceedBackCommand.RaiseCanExecuteChanged();
                MoveToPosTwelveCommand.RaiseCanExecuteChanged();
                MoveToNextPosCommand.RaiseCanExecuteChanged();
            };
        }

        public DelegateCommand ProceedBackCommand { get; }
        public DelegateCommand MoveToPosTwelveCommand { get; }
        public DelegateCommand MoveToNextPosCommand { get; }

        public LiftingLeverState LiftingLeverState => _activity.LiftingLeverState;

        public override Instruction Instruction {
            get {
                switch (_activity.LiftingLeverState) {
                    case LiftingLeverState.Running:
                        return new Instruction(PRIRONOR.Lars3.Balance.Properties.Text.PleaseWait);
                    case LiftingLeverState.Error:
                        // Error shows the device's message in quotes in red, followed by the
                        // instruction to click next.
                        return new Instruction(DaVinciText.MessageFromDevice + ": \"" + _activity.DeviceMessage + "\"", DaVinciText.ClickNextInstruction, InstructionCharacter.Red);
                    case LiftingLeverState.MountCover:
                        // In MountCover the text asks to confirm the result and finish, which
                        // matches CanProceed waiting for ReadyToFinish.
                        return new Instruction(DaVinciText.PositioningTestTitle, DaVinciText.ConfirmResultAndClickFinishToEndTheTask);
                    default:
                        return new Instruction(DaVinciText.PositioningTestTitle, DaVinciText.ClickNextInstruction);
                }
            }
        }

        /// <summary>
        /// Not while the changer moves; with the cover mounted only once the result is chosen.
        /// </summary>
        public override bool CanProceed() {
            // Example: MountCover while State is still Started gives false, while Error gives true
            // so the user can leave.
            return _activity.LiftingLeverState != LiftingLeverState.Running
                && (_activity.LiftingLeverState != LiftingLeverState.MountCover || _activity.State == ChecklistActivityState.ReadyToFinish);
        }

        public override void Proceed() {
            Run(_activity.Proceed);
        }

        /// <summary>
        /// Back and both moves are allowed only at the two test positions, so never while Running,
        /// in Error or at the cover steps.
        /// </summary>
        private bool CanMove() {
            return _activity.LiftingLeverState == LiftingLeverState.TestLiftingLeverWeighingPos || _activity.LiftingLeverState == LiftingLeverState.TestLiftingLeverPipettingPos;
        }

        /// <summary>
        /// Being async void, commands fire and forget; because no caller awaits the task,
        /// exceptions are handled here: cancellations are dropped and anything else is logged.
        /// </summary>
        private static async void Run(Func<Task> step) {
            try {
                await step();
            }
            catch (OperationCanceledException) {
            }
            catch (Exception exception) {
                Logger.Error(exception);
            }
        }
    }
}
