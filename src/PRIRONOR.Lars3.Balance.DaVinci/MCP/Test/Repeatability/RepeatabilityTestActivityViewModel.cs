/*
 * Presents the repeatability test to the view. The view model mirrors the activity's test state,
 * value and statistic lists and tolerance. It picks the instruction text and proceed label from
 * the activity's State, RepeatabilityState and StoredRepeatabilityState, and offers three device
 * moves. A converter disables the grid while the test runs, and Statistic holds one set of
 * statistic values as text. Changes to the three state properties refresh the derived properties
 * and the proceed command, while the move commands re-check their availability through observed
 * properties.
 */
#region namespaces

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.DaVinci.Properties;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.ObjectResolving;
using PRIRONOR.Lars3.Service;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
#endregion

namespace PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.Repeatability {
    public class IsGridEnabledConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value != null) {
                // Returns the strings true and false: only RepeatabilityTestRunning gives false,
                // null gives false too, and a value of another type throws on the cast.
                if ((RepeatabilityState)value != RepeatabilityState.RepeatabilityTestRunning)
                    return "true";

                return "false";
            }

            return "false";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }


    public class RepeatabilityTestActivityViewModel : ChecklistActivityViewModel {
        #region Fields

        private readonly RepeatabilityTestActivity _activity;

        #endregion

        #region Properties

        public DelegateCommand MoveToPosZeroCommand { get; }

        public DelegateCommand MoveToPosTwelveCommand { get; }

        public DelegateCommand MoveToNextPosCommand { get; }

        public RepeatabilityState ActRepeatabilityState => _activity.RepeatabilityState;

        public ObservableCollection<IRepeatabilityValue> RepeatabilityList => _activity.RepeatabilityList;

        public ObservableCollection<IStatistic> StatisticList => _activity.StatisticList;

        public string ToleranceString => _activity.ToleranceString;

        public RepeatabilityState StoredRepeatabilityState => _activity.StoredRepeatabilityState;

        /// <summary>
        /// Choices for how many series to run, from 2 to 10.
        /// </summary>
        private readonly ObservableCollection<int> _numberOfSeriesSource = new ObservableCollection<int> { 2, 3, 4, 5, 6, 7, 8, 9, 10 };

        public ObservableCollection<int> NumberOfSeriesSource { get { return _numberOfSeriesSource; } }

        /// <summary>
        /// Registered with the activity in the constructor through RegisterProperty.
        /// </summary>
        public int SelectedNumberOfSeries {
            get { return GetProperty<int>(); }

            set { SetProperty(value); }
        }

        public ChecklistActivityState ActActivityState => _activity.State;

        private string DeviceMessage => _activity.DeviceMessage;

        /// <summary>
        /// The order of checks sets the priority: a device message wins over any state, then a
        /// just-started run shows a wait text, then the step itself. Example: RepeatabilityState
        /// and StoredRepeatabilityState both RepeatabilityTestRunning skip the first wait and, with
        /// no earlier case matching, show TestIsRunning.
        /// </summary>
        public override Instruction Instruction {
            get {
                switch (_activity.State) {
                    case ChecklistActivityState.Running:
                    case ChecklistActivityState.Checking:
                        // A non-empty device message is shown quoted as an error; null and empty
                        // skip it through the null-conditional length check.
                        if (DeviceMessage?.Length > 0)
                            return new Instruction(@"""" + DeviceMessage + @"""", Text.ClickFinishToCloseTheActivity, InstructionCharacter.Error);
                        // The run has started but the stored state is not yet
                        // RepeatabilityTestRunning, so only a wait text is shown.
                        if ((_activity.RepeatabilityState == RepeatabilityState.RepeatabilityTestRunning) && (StoredRepeatabilityState != RepeatabilityState.RepeatabilityTestRunning))
                            return new Instruction(Text.PleaseWait);
                        // Wir müssen zwischen den verschiedenen Zuständen differenzieren.
                        if (_activity.RepeatabilityState == RepeatabilityState.MountOwnContainers)
                            return new Instruction(DaVinciText.MountTheServiceContainers + "\n" + DaVinciText.SelectNumberOfSeries, Text.ClickNextInstruction);
                        if (_activity.RepeatabilityState == RepeatabilityState.RepeatabilityTestStarted)
                            return new Instruction(DaVinciText.PerformTheTest, Text.ClickNextInstruction);
                        if (_activity.StoredRepeatabilityState == RepeatabilityState.RepeatabilityTestRunning)
                            return new Instruction(DaVinciText.TestIsRunning, Text.PleaseWait);
                        if (_activity.RepeatabilityState == RepeatabilityState.MotorRunning)
                            return new Instruction(Text.PleaseWait);
                        if (_activity.RepeatabilityState == RepeatabilityState.SwitchingMode)
                            return new Instruction(Text.SwitchingToUserModeInstruction, Text.PleaseWait);
                        if (_activity.RepeatabilityState == RepeatabilityState.AwaitingApprovedModeSwitch)
                            return new Instruction(Text.AwaitingModeSwitchInstruction);
                        if (_activity.RepeatabilityState == RepeatabilityState.Error)
                            return new Instruction(Text.PleaseWait);
                        // WrongUnitState is read from the stored state, and the warning names the
                        // DsmUnit abbreviation.
                        if (_activity.StoredRepeatabilityState == RepeatabilityState.WrongUnitState)
                            return new Instruction(Text.InvalidBalanceUnitSettingError, string.Format(Text.InvalidBalanceUnitSettingInstructionWithUnit, (_activity.DsmUnit).LocaleInvariantAbbreviation()),
                                                   InstructionCharacter.Warning);

                        // No matching step leaves an empty instruction.
                        return new Instruction("");

                    case ChecklistActivityState.Checked:
                        // Meldung, wenn der Test bestanden wurde.
                        if (_activity.Result == ExecutorResult.Completed)
                            return new Instruction(string.Format(DaVinciText.PassedText, ToleranceString), Text.ClickFinishToCloseTheActivity, InstructionCharacter.CheckMark);

                        // Meldung, wenn der Test nicht bestanden wurde.
                        return new Instruction(string.Format(DaVinciText.FailedText, ToleranceString), Text.ClickFinishToCloseTheActivity, InstructionCharacter.Warning);
                    default:
                        return new Instruction(Text.PleaseWait);

                }
            }
        }

        public RepeatabilityTestActivityViewModel(RepeatabilityTestActivity activity) : base(activity) {
            _activity = activity;

            // Each move command re-evaluates CanMove whenever one of the observed properties
            // reports a change, so the buttons follow the test state without manual
            // RaiseCanExecuteChanged calls.
            MoveToPosZeroCommand = new DelegateCommand(async () => {
                await _activity.MoveToPosZero();
            }, CanMove).ObservesProperty(() => _activity.RepeatabilityState).ObservesProperty(() => Instruction).
                 ObservesProperty(() => _activity.State).ObservesProperty(() => StoredRepeatabilityState);

            MoveToPosTwelveCommand = new DelegateCommand(async () => {
                await _activity.MoveToPosTwelve();
            },  CanMove).ObservesProperty(() => _activity.RepeatabilityState).ObservesProperty(() => Instruction).
                 ObservesProperty(() => _activity.State).ObservesProperty(() => StoredRepeatabilityState);

            MoveToNextPosCommand = new DelegateCommand(async () => {
                await _activity.MoveToNextPos();
            }, CanMove).ObservesProperty(() => _activity.RepeatabilityState).ObservesProperty(() => Instruction).
                 ObservesProperty(() => _activity.State).ObservesProperty(() => StoredRepeatabilityState);

            RegisterProperty<int>(_activity, nameof(SelectedNumberOfSeries));

            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // A change in any of the three state properties can alter the instruction, label and
            // proceed availability, so all are refreshed together.
            if (e.PropertyName == nameof(_activity.State) || e.PropertyName == nameof(_activity.RepeatabilityState) || e.PropertyName == nameof(_activity.StoredRepeatabilityState)) {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ActRepeatabilityState));
                RaisePropertyChanged(nameof(ActActivityState));
                RaisePropertyChanged(nameof(ProceedLabel));
                RaisePropertyChanged(nameof(StoredRepeatabilityState));
                ProceedCommand.RaiseCanExecuteChanged();
            }
            // The lists are re-raised when the activity reports them changed, so bindings read the
            // current collections.
            if (e.PropertyName == nameof(_activity.RepeatabilityList))
                RaisePropertyChanged(nameof(RepeatabilityList));

            if (e.PropertyName == nameof(_activity.StatisticList))
                RaisePropertyChanged(nameof(StatisticList));
        }
        #endregion
        /// <summary>
        /// Being async void, the base Proceed runs only after the activity's step has completed,
        /// and callers do not wait for either.
        /// </summary>
        public override async void Proceed() {
            await _activity.Proceed();
            base.Proceed();
        }

        /// <summary>
        /// Moves are blocked while the test or motor runs, after the test finished, in Error, and
        /// during a mode switch or while awaiting its approval.
        /// </summary>
        private bool CanMove() {
            return ActRepeatabilityState != RepeatabilityState.RepeatabilityTestRunning &&
                           ActRepeatabilityState != RepeatabilityState.RepeatabilityTestFinished &&
                           ActRepeatabilityState != RepeatabilityState.MotorRunning &&
                           ActRepeatabilityState != RepeatabilityState.Error &&
                           ActRepeatabilityState != RepeatabilityState.SwitchingMode &&
                           ActRepeatabilityState != RepeatabilityState.AwaitingApprovedModeSwitch;
        }


        /// <summary>
        /// Checks run in order: a running test blocks, mounting containers and Error always allow,
        /// and a finished test allows unless HasErrors is set. For example, a finished test with
        /// HasErrors falls back to the base rule.
        /// </summary>
        public override bool CanProceed() {
            if (_activity.RepeatabilityState == RepeatabilityState.RepeatabilityTestRunning)
                return false;

            if (_activity.RepeatabilityState == RepeatabilityState.MountOwnContainers || _activity.RepeatabilityState == RepeatabilityState.Error)
                return true;

            // Test ist abgeschlossen.

            if (_activity.RepeatabilityState == RepeatabilityState.RepeatabilityTestFinished && !HasErrors)
                return true;

            return base.CanProceed();
        }

        /// <summary>
        /// Before checking, mounting containers or a wrong unit read Next, an error or a stored
        /// running test read Finish, and every other unchecked state also reads Next; only Checked
        /// uses the base label.
        /// </summary>
        public override string ProceedLabel {
            get {
                if (_activity.State != ChecklistActivityState.Checked) {
                    if (_activity.RepeatabilityState == RepeatabilityState.MountOwnContainers || _activity.RepeatabilityState == RepeatabilityState.WrongUnitState)
                        return PRIRONOR.Lars3.Properties.Text.Next;
                    if (_activity.RepeatabilityState == RepeatabilityState.Error || _activity.StoredRepeatabilityState == RepeatabilityState.RepeatabilityTestRunning)
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                }


                RaisePropertyChanged(nameof(ActRepeatabilityState));

                if (_activity.State != ChecklistActivityState.Checked)
                    return PRIRONOR.Lars3.Properties.Text.Next;

                return base.ProceedLabel;
            }
        }
    }
    /// <summary>
    /// Holds one statistic row as display strings, with a flag for a standard deviation out of
    /// range.
    /// </summary>
    class Statistic : IStatistic {
        public string Average { get; set; }
        public string StandardDeviation { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public Boolean IsStdOutOfRange { get; set; }
    }
}
