using System;
using System.ComponentModel;
using Prism.Commands;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity
{
    /// <summary>
    /// View model of the level sensitivity adjustment: the instruction of
    /// the current step (empty the pan, place the reference weight on the named position, wait for
    /// the reading), the weights read at the five positions and the result; Proceed confirms a step,
    /// Finish ends the run, Reset starts it again.
    /// </summary>
    public class LevelSensitivityAdjustmentActivityViewModel : ObservableObject, IViewModel
    {
        private static readonly ILogger Logger = new Logger();

        public LevelSensitivityAdjustmentActivityViewModel(LevelSensitivityAdjustmentActivity activity, IEventNotifier eventNotifier, IMediaManager mediaManager)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null) throw new ArgumentNullException(nameof(eventNotifier));
            if (mediaManager == null) throw new ArgumentNullException(nameof(mediaManager));

            Activity = activity;
            ProceedCommand = new DelegateCommand(Proceed, () => Activity.State != LevelSensitivityAdjustmentState.Finished);
            FinishCommand = new DelegateCommand(() => Activity.Finish(), () => Activity.State == LevelSensitivityAdjustmentState.BalanceLeveled);
            ResetCommand = new DelegateCommand(() => Activity.Reset(), () => Activity.State != LevelSensitivityAdjustmentState.Finished);
            Activity.PropertyChanged += Activity_PropertyChanged;
        }

        protected LevelSensitivityAdjustmentActivity Activity { get; }

        public string Name => Activity.Name;

        public DelegateCommand ProceedCommand { get; }

        public DelegateCommand FinishCommand { get; }

        public DelegateCommand ResetCommand { get; }

        /// <summary>
        /// The error the activity reports; Undefined while it reports none.
        /// </summary>
        public ErrorState ErrorState
        {
            get
            {
                var errorState = Activity.ErrorState;
                return errorState == ErrorState.None || errorState == ErrorState.NoError ? ErrorState.Undefined : errorState;
            }
        }

        public string WeightLeftRear => Activity.WeightLeftRearStr;

        public string WeightLeftFront => Activity.WeightLeftFrontStr;

        public string WeightCenter => Activity.WeightCenterStr;

        public string WeightRightRear => Activity.WeightRightRearStr;

        public string WeightRightFront => Activity.WeightRightFrontStr;

        public string ResultString => Activity.ResultString;

        /// <summary>
        /// An error comes first; then the step: the pan is emptied before zeroing and after each
        /// load, the reference weight goes in the centre first and then on the corners, and a
        /// reading is awaited after each.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                if (ErrorState == ErrorState.InstrumentBusy)
                {
                    return new Instruction(Text.InstrumentBusyInstruction, InstructionCharacter.Error);
                }

                if (ErrorState != ErrorState.Undefined)
                {
                    return new Instruction(Text.InvalidBalanceUnitSettingInstruction, InstructionCharacter.Error);
                }

                var state = Activity.State.ToString();
                if (Activity.State == LevelSensitivityAdjustmentState.ApplyReferenceWeight || Activity.State == LevelSensitivityAdjustmentState.Awaiting_WeightCenter_Load)
                {
                    return new Instruction(Text.PlaceTestWeightCenterPan, Text.ConfirmWithNextInstruction);
                }

                if (state.EndsWith("_Load"))
                {
                    return new Instruction(Text.PlaceTestWeightOnPan, Text.ConfirmWithNextInstruction);
                }

                if (state.EndsWith("Read"))
                {
                    return new Instruction(Text.PleaseWait);
                }

                if (Activity.State == LevelSensitivityAdjustmentState.EmptyThePan || state.EndsWith("_Unload") || state.EndsWith("_Zeroing"))
                {
                    return new Instruction(Text.EmptyWeighingPanInstruction, Text.ConfirmWithNextInstruction);
                }

                if (Activity.State == LevelSensitivityAdjustmentState.AwaitingStart)
                {
                    return new Instruction(Text.EmptyWeighingPanInstruction, Text.StartAdjustmentInstruction);
                }

                return new Instruction(ResultString);
            }
        }

        /// <summary>
        /// Start runs the adjustment; each later Proceed confirms the step shown.
        /// </summary>
        private async void Proceed()
        {
            // The AX window adjustment waits in Undefined.
            if (Activity.State != LevelSensitivityAdjustmentState.AwaitingStart && Activity.State != LevelSensitivityAdjustmentState.Undefined)
            {
                Activity.Proceed();
                return;
            }

            try
            {
                await Activity.StartAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseAllPropertiesChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            FinishCommand.RaiseCanExecuteChanged();
            ResetCommand.RaiseCanExecuteChanged();
        }
    }
}
