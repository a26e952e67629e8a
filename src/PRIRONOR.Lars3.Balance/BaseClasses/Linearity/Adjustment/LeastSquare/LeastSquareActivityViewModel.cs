/*
 * Adapts a LeastSquareActivity for its view. It forwards the activity's state, job list and
 * current job position, and re-raises the dependent properties when those change. It turns the
 * current state into the Proceed label, whether Proceed is enabled, and an instruction text. While
 * running, the instruction follows JobCollection at ActJobPos, guiding the user to place four test
 * weights one by one and then in growing and shrinking combinations. Proceed runs the activity's
 * step and discards any exception.
 */
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    public class LeastSquareActivityViewModel : ChecklistActivityViewModel
    {
        private readonly LeastSquareActivity _activity;
        /// <summary>
        /// Exposes the activity's least-square state under the view's name; the ProceedLabel getter
        /// also raises its change.
        /// </summary>
        public LeastSquareLinState ActRepeatabilityState => _activity.ActLeastSquareLinState;
        
        public ObservableCollection<ILeastSquareValue> RepeatabilityList => _activity.RepeatabilityList;
        
        public ObservableCollection<LeastSquareLinMeasurementState> JobCollection => _activity.JobCollection;

        public int ActJobPos => _activity.ActJobPos;

        /// <summary>
        /// Nine choices, 2 to 10 inclusive, created once per view model.
        /// </summary>
        private readonly ObservableCollection<int> _numberOfSeriesSource
            = new ObservableCollection<int>
            {
                2, 3, 4, 5, 6, 7, 8, 9, 10
            };

        public ObservableCollection<int> NumberOfSeriesSource => _numberOfSeriesSource;

        public ChecklistActivityState ActActivityState => _activity.State;
        
        /// <summary>
        /// Backed by the base class's property store and registered against the activity under the
        /// same name in the constructor.
        /// </summary>
        public int SelectedNumberOfSeries
        {
            get { return GetProperty<int>(); }
            set { SetProperty(value); }
        }

        public LeastSquareActivityViewModel(LeastSquareActivity activity)
            : base(activity)
        {
            _activity = activity;
            RegisterProperty<int>(_activity, "SelectedNumberOfSeries");
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// The instruction, label and Proceed availability are all computed from State,
        /// ActLeastSquareLinState and ActJobPos. A change to any of these therefore refreshes all
        /// of them together, including the command's can-execute check. RepeatabilityList is
        /// refreshed only on its own notification.
        /// </summary>
        private void _activity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LeastSquareActivity.State) ||
                e.PropertyName == nameof(LeastSquareActivity.ActLeastSquareLinState) ||
                e.PropertyName == nameof(LeastSquareActivity.ActJobPos))
            {
                RaisePropertyChanged(nameof(Instruction));
                RaisePropertyChanged(nameof(ActRepeatabilityState));
                RaisePropertyChanged(nameof(ActActivityState));
                RaisePropertyChanged(nameof(ProceedLabel));
                ProceedCommand.RaiseCanExecuteChanged();
            }
            if (e.PropertyName == nameof(LeastSquareActivity.RepeatabilityList))
                RaisePropertyChanged(nameof(RepeatabilityList));
        }

        /// <summary>
        /// async void: any exception from the activity step is caught and dropped so none escapes
        /// to the caller's context; state changes still reach the view through the handler above.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (System.Exception)
            {
            }
        }

        public override bool CanProceed()
        {
            // Because && binds tighter than ||, !HasErrors applies only to
            // ReadyToWriteLsLinToDevice. Error, BalanceModeState, LsLinFinished and LsLinStarted
            // enable Proceed even with errors, while ReadyToWrite does so only without them. Every
            // other state defers to the base rule.
            if (_activity.ActLeastSquareLinState == LeastSquareLinState.Error ||
                _activity.ActLeastSquareLinState == LeastSquareLinState.BalanceModeState ||
                _activity.ActLeastSquareLinState == LeastSquareLinState.LsLinFinished ||
                _activity.ActLeastSquareLinState == LeastSquareLinState.LsLinStarted ||
                _activity.ActLeastSquareLinState == LeastSquareLinState.ReadyToWriteLsLinToDevice &&
                !HasErrors)
                return true;

            return base.CanProceed();
        }

        public override string ProceedLabel
        {
            get
            {
                // Outside ReadyToFinish, WrongUnitState shows Next and Error shows Finish; every
                // other case falls through to the choice below.
                if (_activity.State != ChecklistActivityState.ReadyToFinish)
                {
                    if (_activity.ActLeastSquareLinState == LeastSquareLinState.WrongUnitState)
                        return Lars3.Properties.Text.Next;

                    if (_activity.ActLeastSquareLinState == LeastSquareLinState.Error)
                        return Lars3.Properties.Text.Finish;
                }

                // Reading the label also raises a change for ActRepeatabilityState, so each label
                // refresh makes the view re-read that state.
                RaisePropertyChanged(nameof(ActRepeatabilityState));

                // Only ReadyToFinish uses the base label; all other states show Next.
                return _activity.State == ChecklistActivityState.ReadyToFinish
                    ? base.ProceedLabel
                    : Lars3.Properties.Text.Next;
            }
        }

        public override Instruction Instruction
        {
            get
            {
                // For AwaitingStart and Started the checks run in order: LsLinRunning, then the
                // current job, then the remaining states. The first match wins, and anything
                // unmatched gets an empty instruction.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.LsLinRunning)
                            return new Instruction(Text.PleaseWait);

                        // The range check skips the job switch when ActJobPos is negative or equal
                        // to or above Count, instead of indexing out of range.
                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.LsLinStarted &&
                            ActJobPos >= 0 &&
                            ActJobPos < _activity.JobCollection.Count)
                        {
                            switch (JobCollection[ActJobPos])
                            {
                                // The four initial steps place each test weight alone, numbered 1
                                // to 4, in the order 20_1, 100, 20_2, 50.
                                case LeastSquareLinMeasurementState.InitWeight_1:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightOnPan, 1, "20_1"),
                                        Text.ClickNextToTakeWeightInstruction);

                                case LeastSquareLinMeasurementState.InitWeight_2:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightOnPan, 2, "100"),
                                        Text.ClickNextToTakeWeightInstruction);

                                case LeastSquareLinMeasurementState.InitWeight_3:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightOnPan, 3, "20_2"),
                                        Text.ClickNextToTakeWeightInstruction);

                                case LeastSquareLinMeasurementState.InitWeight_4:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightOnPan, 4, "50"),
                                        Text.ClickNextToTakeWeightInstruction);

                                // Every removal step shares one instruction, and no step number is
                                // shown.
                                case LeastSquareLinMeasurementState.RemoveWeight_1:
                                case LeastSquareLinMeasurementState.RemoveWeight_2:
                                case LeastSquareLinMeasurementState.RemoveWeight_3:
                                case LeastSquareLinMeasurementState.RemoveWeight_4:
                                case LeastSquareLinMeasurementState.RemoveWeight_5:
                                case LeastSquareLinMeasurementState.RemoveWeight_6:
                                case LeastSquareLinMeasurementState.RemoveWeight_7:
                                    return new Instruction(Text.RemoveTestWeightInstruction, Text.ClickNextInstruction);

                                // The seven combination steps add weights in the initial order
                                // until all four are on (step 4), then remove them from the front:
                                // step 5 drops 20_1, step 6 drops 100, and step 7 leaves 50 alone.
                                case LeastSquareLinMeasurementState.WeightCombination_4_1:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 1, "20_1"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_2:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 2, "20_1 + 100"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_3:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 3, "20_1 + 100 + 20_2"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_4:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 4, "20_1 + 100 + 20_2 + 50"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_5:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 5, "100 + 20_2 + 50"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_6:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 6, "20_2 + 50"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.WeightCombination_4_7:
                                    return new Instruction(
                                        string.Format(Text.PlaceTestWeightCombination, 7, "50"),
                                        Text.ClickNextInstruction);

                                case LeastSquareLinMeasurementState.RemoveWeight_Last:
                                    return new Instruction(Text.RemoveLastWeight, Text.ClickNextToTakeWeightInstruction);
                            }
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.BalanceModeState)
                        {
                            // A string[] converts to object[], so it is passed as Format's whole
                            // argument array: the four labels fill {0} to {3} of NeededWeights.
                            return new Instruction(Text.EmptyWeighingPanInstruction + "\r\n\n" +
                                Text.PrepareTheFollowingWeights + "\r\n\n" +
                                string.Format(Text.NeededWeights,
                                new string[]
                                {
                                    "  20.0 g (20_1)",
                                    "100.0 g (100)",
                                    "  20.0 g (20_2)",
                                    "  50.0 g (50)"
                                })
                                + "\r\n", Text.ClickNextInstruction);
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.WriteLsLinToDevice)
                        {
                            return new Instruction(Text.PleaseWait);
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.ReadyToWriteLsLinToDevice)
                        {
                            return new Instruction("Ready to load the data to the device.", Text.ClickNextInstruction);
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.SwitchingMode)
                        {
                            return new Instruction(Text.SwitchingToUserModeInstruction, Text.PleaseWait);
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.AwaitingApprovedModeSwitch)
                        {
                            return new Instruction(Text.AwaitingModeSwitchInstruction);
                        }

                        if (_activity.ActLeastSquareLinState == LeastSquareLinState.Error)
                        {
                            return new Instruction("Not possible to write the data", Text.ClickFinishInstruction,
                                InstructionCharacter.Error);
                        }

                        // Reached when no check above matched, including a LsLinStarted job state
                        // with no case of its own.
                        return new Instruction("");

                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(Text.ReadyToFinishTheTask, Text.ClickFinishInstruction);

                    // Any other activity state gets a placeholder text.
                    default:
                        return new Instruction("Hmmm");
                }
            }
        }
    }
}
