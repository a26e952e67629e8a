using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment
{
    /// <summary>
    /// Exposes the standard adjustment activity to the view: its state, error and result mapped to
    /// an instruction. Balance families derive from it to change single instructions.
    /// </summary>
    public class StandardAdjustmentActivityViewModel : ObservableObject, IViewModel
    {
        private readonly StandardAdjustmentActivity _activity;
        private readonly IEventNotifier _eventNotifier;

        public string Name => _activity.Name;

        public ErrorState ErrorState => _activity.ErrorState;

        public ExecutorResult Result => _activity.Result;

        protected IEventNotifier EventNotifier => _eventNotifier;

        /// <summary>
        /// An error state takes priority over the step instruction; when ready to finish, the
        /// result is shown.
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                if (ErrorState == ErrorState.InstrumentBusy)
                    return new Instruction(Text.InstrumentBusyError, Text.InstrumentBusyInstruction, InstructionCharacter.Information);

                switch (_activity.State)
                {
                    case StandardAdjustmentState.Activated:
                    case StandardAdjustmentState.AwaitingSettingsConfirmation:
                        return new Instruction(Text.StartAdjustmentInstruction);
                    case StandardAdjustmentState.SwitchingModes:
                        return new Instruction(Text.SwitchingToServiceModeInstruction);
                    case StandardAdjustmentState.ReadyToFinish:
                    case StandardAdjustmentState.Finished:
                        switch (Result)
                        {
                            case ExecutorResult.Passed:
                                return new Instruction(Text.AdjustmentResultPassed, Text.FinishAdjustmentInstruction, InstructionCharacter.Check);
                            case ExecutorResult.Canceled:
                                return new Instruction(Text.AdjustmentResultCancel, Text.ClickFinishToCloseTheAdjustment, InstructionCharacter.Information);
                            case ExecutorResult.Failed:
                                return new Instruction(Text.AdjustmentResultFailed, Text.FinishAdjustmentInstruction, InstructionCharacter.Information);
                            default:
                                return new Instruction(Text.FinishAdjustmentInstruction);
                        }
                    default:
                        return new Instruction(Text.AdjustmentProceeding);
                }
            }
        }

        public StandardAdjustmentActivityViewModel(StandardAdjustmentActivity activity, IEventNotifier eventNotifier)
        {
            if (activity == null)
                throw new ArgumentNullException(nameof(activity));
            if (eventNotifier == null)
                throw new ArgumentNullException(nameof(eventNotifier));

            _activity = activity;
            _eventNotifier = eventNotifier;
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// State, error and result changes all change the instruction.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(ErrorState));
            RaisePropertyChanged(nameof(Result));
            RaisePropertyChanged(nameof(Instruction));
        }
    }
}
