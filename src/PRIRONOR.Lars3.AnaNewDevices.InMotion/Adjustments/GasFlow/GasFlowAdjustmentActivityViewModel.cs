using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Adjustments.GasFlow
{
    /// <summary>
    /// View model of the KF gas flow adjustment: the instruction of each step, the flow measured by
    /// the technician at the two set points (checked by the activity) and the flow the instrument
    /// reads.
    /// </summary>
    public class GasFlowAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        private readonly GasFlowAdjustmentActivity _activity;

        public GasFlowAdjustmentState ActGasFlowAdjustmentState => _activity.ActGasFlowAdjustmentState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        public float ActGasFlowRate => _activity.ActGasFlowRate;
        private string DeviceMessage => _activity.DeviceMessage;

        /// <summary>
        /// The flow the external flow meter shows at the current set point; the activity rejects a
        /// value outside the set point's range or with more than one decimal place.
        /// </summary>
        public string TargetFlowRate
        {
            get => GetProperty<string>(nameof(TargetFlowRate));
            set => SetProperty(nameof(TargetFlowRate), value);
        }

        public override Instruction Instruction
        {
            get
            {
                switch (ActGasFlowAdjustmentState)
                {
                    case GasFlowAdjustmentState.GasFlowAdjustmentInitState:
                        return new Instruction(InMotionText.MakeSureThatAllTubesAreConnectedCorrectly, InMotionText.ClickNextToStartTheAdjustment);

                    case GasFlowAdjustmentState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);

                    case GasFlowAdjustmentState.GasFlowAdjustmentStartedState:
                        return new Instruction(InMotionText.PreparingTheAdjustment, InMotionText.PleaseWait);

                    case GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState:
                        return new Instruction(InMotionText.WaitUntilActGasFlowIsTargetGasFlow + "\n" + string.Format(InMotionText.GasFlowMustBeBetween, 30, 70),
                            InMotionText.ClickNextToContinue);

                    case GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState:
                        return new Instruction(InMotionText.WaitUntilActGasFlowIsTargetGasFlow + "\n" + string.Format(InMotionText.GasFlowMustBeBetween, 180, 220),
                            InMotionText.ClickNextToSaveTheAdjustment);

                    case GasFlowAdjustmentState.GasFlowAdjustmentSetFlowOneState:
                    case GasFlowAdjustmentState.GasFlowAdjustmentSetFlowTwoState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);

                    case GasFlowAdjustmentState.GasFlowAdjustmentSaveState:
                        return new Instruction(InMotionText.SavingAdjustDate, InMotionText.PleaseWait);

                    case GasFlowAdjustmentState.GasFlowAdjustmentSavedState:
                        return new Instruction(InMotionText.Done, InMotionText.ClickFinishToFinishTheAdjustment);

                    case GasFlowAdjustmentState.GasFlowAdjustmentFailedState:
                    case GasFlowAdjustmentState.GasFlowAdjustmentSetFlowFailedState:
                    case GasFlowAdjustmentState.GasFlowAdjustmentSaveFailedState:
                        return new Instruction(InMotionText.MessageFromDevice + "\r\"" + DeviceMessage + "\"",
                            InMotionText.ClickFinishToEndTheTask, InstructionCharacter.Error);

                    default:
                        return new Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                }
            }
        }

        public GasFlowAdjustmentActivityViewModel(GasFlowAdjustmentActivity activity) : base(activity)
        {
            _activity = activity;
            // The text the technician types is handed to the activity's float value; an exception of
            // its setter is shown as the error of the field.
            RegisterProperty<float?, string>(_activity, nameof(TargetFlowRate), data => FloatFromString(data), data => data.ToString());
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        private static float? FloatFromString(string stringValue)
        {
            if (float.TryParse(stringValue, out var floatValue))
                return floatValue;

            return null;
        }

        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GasFlowAdjustmentActivity.ActGasFlowRate))
            {
                RaisePropertyChanged(nameof(ActGasFlowRate));
                return;
            }

            // The activity clears its set point after the first one is stored, so the entry starts
            // empty for the second.
            if (e.PropertyName == nameof(GasFlowAdjustmentActivity.ActGasFlowAdjustmentState) &&
                ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState)
            {
                ResetToModelValues();
            }

            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActGasFlowAdjustmentState));
            RaisePropertyChanged(nameof(ProceedLabel));
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Exceptions of the activity are not passed on: the screen follows the activity's state.
        /// </summary>
        public override async void Proceed()
        {
            try
            {
                await _activity.Proceed();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Closed while the instrument works; at a set point only with a valid measured flow.
        /// </summary>
        public override bool CanProceed()
        {
            switch (ActGasFlowAdjustmentState)
            {
                case GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState:
                case GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState:
                    return _activity.TargetFlowRate.HasValue && !HasErrors;
                case GasFlowAdjustmentState.ResetMechanicsState:
                case GasFlowAdjustmentState.GasFlowAdjustmentStartedState:
                case GasFlowAdjustmentState.GasFlowAdjustmentSetFlowOneState:
                case GasFlowAdjustmentState.GasFlowAdjustmentSetFlowTwoState:
                case GasFlowAdjustmentState.GasFlowAdjustmentSaveState:
                case GasFlowAdjustmentState.FinishedState:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Next until the adjustment is saved or has failed.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentInitState ||
                    ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationState ||
                    ActGasFlowAdjustmentState == GasFlowAdjustmentState.GasFlowAdjustmentStabilisationTwoState)
                {
                    return global::PRIRONOR.Lars3.Properties.Text.Next;
                }

                return base.ProceedLabel;
            }
        }
    }
}
