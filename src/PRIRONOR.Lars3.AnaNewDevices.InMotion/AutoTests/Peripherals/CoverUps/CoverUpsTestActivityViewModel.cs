/*
 * View model that exposes a cover-up test activity to the view. It forwards the activity's state,
 * result and error collections, and wraps its reset and four cover-up test methods in commands.
 * Any PropertyChanged from the activity re-raises the derived properties and refreshes every
 * command's CanExecute, so the activity's state decides what the user may click. ProceedLabel,
 * CanProceed and GetInstruction all read ActCoverUpsTestState; the instruction falls back to the
 * activity's overall state when the test state has no text of its own.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Mvvm;

using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseClasses.Executor;
using inMotionService;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.Peripherals.CoverUps
{
    public class CoverUpsTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly CoverUpsTestActivity _activity;

        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand StartCoverUp1TestAsyncCommand { get; }
        public DelegateCommand StartCoverUp2TestAsyncCommand { get; }
        public DelegateCommand StartCoverUp3TestAsyncCommand { get; }
        public DelegateCommand StartCoverUp4TestAsyncCommand { get; }

        public CoverUpsTestState ActCoverUpsTestState => _activity.ActCoverUpsTestState;

        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        public ObservableCollection<CoverUpTestResult> CoverUpTestResults => _activity.CoverUpTestResults;

        /// <summary>
        /// Private, so only GetInstruction uses it, for the failure text.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        public override Style.Controls.Instruction Instruction => GetInstruction();

        public CoverUpsTestActivityViewModel(CoverUpsTestActivity activity) : base(activity)
        {
            _activity = activity;
            // All five commands share CanDo, so they are usable only in ReadyState or after a
            // failed cover-up test.
            ResetMechanicsAsyncCommand = new DelegateCommand(async () => await _activity.ResetMechanicsAsync(), CanDo);
            StartCoverUp1TestAsyncCommand = new DelegateCommand(async () => await _activity.StartCoverUp1TestAsync(), CanDo);
            StartCoverUp2TestAsyncCommand = new DelegateCommand(async () => await _activity.StartCoverUp2TestAsync(), CanDo);
            StartCoverUp3TestAsyncCommand = new DelegateCommand(async () => await _activity.StartCoverUp3TestAsync(), CanDo);
            StartCoverUp4TestAsyncCommand = new DelegateCommand(async () => await _activity.StartCoverUp4TestAsync(), CanDo);
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// Reacts the same way to any property name, so every activity change refreshes the
        /// instruction, the state, the label and all command states.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActCoverUpsTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            ProceedCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            StartCoverUp1TestAsyncCommand.RaiseCanExecuteChanged();
            StartCoverUp2TestAsyncCommand.RaiseCanExecuteChanged();
            StartCoverUp3TestAsyncCommand.RaiseCanExecuteChanged();
            StartCoverUp4TestAsyncCommand.RaiseCanExecuteChanged();
        }

        private bool CanDo() => ActCoverUpsTestState == CoverUpsTestState.ReadyState || ActCoverUpsTestState == CoverUpsTestState.CoverUpTestFailedState;

        /// <summary>
        /// Returns the shared Next text in ConnectServicePlugBoardState and in the cover-up 2 to 4
        /// started states; CoverUp1TestStartedState is not in the list and, like every other state,
        /// keeps the base label.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActCoverUpsTestState == CoverUpsTestState.ConnectServicePlugBoardState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp2TestStartedState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp3TestStartedState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp4TestStartedState)
                {
                    return PRIRONOR.Lars3.Properties.Text.Next;
                }
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// Declared async void, so the caller cannot await the activity's Proceed or observe its
        /// exceptions.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// Allows Proceed in the same states as CanDo plus the states that show Next, and never
        /// while the view model reports errors.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActCoverUpsTestState == CoverUpsTestState.ReadyState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUpTestFailedState ||
                    ActCoverUpsTestState == CoverUpsTestState.ConnectServicePlugBoardState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp2TestStartedState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp3TestStartedState ||
                    ActCoverUpsTestState == CoverUpsTestState.CoverUp4TestStartedState) && !HasErrors;
        }

        private Style.Controls.Instruction GetInstruction()
        {
            // With exactly two function boards the instruction names the lower slot; otherwise
            // only a space is inserted into the format string.
            string lowerSlot = $" ";
            if (_activity.FunctionBoardsCounter == 2)
                lowerSlot = $" {InMotionText.LowerSlot} ";
            switch (ActCoverUpsTestState)
            {
                case CoverUpsTestState.ResetMechanicsState:
                    {
                        return new Style.Controls.Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    }
                case CoverUpsTestState.CoverUpTestFailedState:
                    {
                        // The device message is quoted on its own line after the label, and the
                        // alert style marks the failure.
                        return new Style.Controls.Instruction($"{InMotionText.MessageFromDevice}\r\"{DeviceMessage}\"", InMotionText.ClickAnyControlToContinue, Style.Controls.InstructionCharacter.Alert);
                    }
                case CoverUpsTestState.CoverUpTestRunningState:
                {
                    return new Style.Controls.Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                }
                case CoverUpsTestState.CoverUp1TestStartedState:
                case CoverUpsTestState.CoverUp2TestStartedState:
                case CoverUpsTestState.CoverUp3TestStartedState:
                case CoverUpsTestState.CoverUp4TestStartedState:
                    {
                        // All four started states share one text; lowerSlot fills the format
                        // placeholder.
                        return new Style.Controls.Instruction(string.Format(InMotionText.ConnectServiceTestBoxToCoverUp, lowerSlot), InMotionText.ClickNextToStartTheTest);
                    }
                default:
                    {
                        // States without text of their own fall back to the activity state:
                        // Started, ReadyToFinish and Finished share one instruction, and any other
                        // activity state throws ArgumentOutOfRangeException.
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                            {
                                    return new Style.Controls.Instruction(InMotionText.ClickTheTestButton, InMotionText.ClickFinishToEndTheTask);
                            }
                            default:
                            {
                                throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
            }
        }
    }

}
