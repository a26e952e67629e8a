/*
 * Checklist view model for the InMotion base test. It forwards the activity's test state, result
 * lists and error list to the view, and maps each BaseTestState to an instruction, a button label
 * and command availability. Five test commands (status, mechanics reset, USB, power, barcode)
 * start work on the activity and share one predicate, so they are available only when idle or
 * after a USB or barcode failure. Every property change on the activity re-raises the derived
 * notifications and re-queries all six commands, which keeps the view in step while tests run.
 * Proceed forwards to the activity's own Proceed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
 
namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.BaseTestActivity
{
    public class BaseTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly BaseTestActivity _activity;
        public BaseTestState ActBaseTestState => _activity.ActBaseTestState;

        /// <summary>
        /// Text shown in the failure instruction; it is read from the activity each time
        /// Instruction is built.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;

        public bool isPxProOrMax => _activity.isPxProOrMax;

        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;

        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;

        public ObservableCollection<PowerSupplyTestResult> PowerSupplyTestResults => _activity.PowerSupplyTestResults;

        public DelegateCommand RunStatusTestAsyncCommand { get; }

        public DelegateCommand ResetMechanicsAsyncCommand { get; }

        public DelegateCommand RunUsbTestAsyncCommand { get; }

        public DelegateCommand RunPowerTestCommand { get; }

        public DelegateCommand RunBarcodeTestCommand { get; }

        public BaseTestActivityViewModel(BaseTestActivity activity): base(activity)
        {
            _activity = activity;
            // Each command's async lambda returns to the command at its first await, so a test can
            // still be running after the command returns. CanDo blocks a second start once the
            // activity leaves the allowed states and notifies.
            RunStatusTestAsyncCommand = new DelegateCommand(
                async () => await StartStatusTestAsync(), 
                CanDo);
            ResetMechanicsAsyncCommand = new DelegateCommand(
                async () => await _activity.ResetMechanicsAsync(),
                CanDo);
            RunUsbTestAsyncCommand = new DelegateCommand(
                async () => await _activity.StartUsbTestAsync(),
                CanDo);
            RunPowerTestCommand = new DelegateCommand(
                async () => await _activity.RunPowerTestAsync(),
                CanDo);
            RunBarcodeTestCommand = new DelegateCommand(
                async () => await _activity.StartBarcodeTestAsync(),
                CanDo);

            _activity.PropertyChanged += _activity_PropertyChanged;

        }


        /// <summary>
        /// Reacts to every property name, not just one, so any activity notification refreshes all
        /// derived properties and all six command predicates. ErrorList is raised only while it
        /// holds at least one error, so an emptied list sends no notification.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ActBaseTestState));
            RaisePropertyChanged(nameof(ResultsList));
            RaisePropertyChanged(nameof(ProceedLabel));
            RaisePropertyChanged(nameof(PowerSupplyTestResults));
            RaisePropertyChanged(nameof(isPxProOrMax));
            if (ErrorList.Count > 0)
            {
                RaisePropertyChanged(nameof(ErrorList));
            }
            ProceedCommand.RaiseCanExecuteChanged();
            RunStatusTestAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunUsbTestAsyncCommand.RaiseCanExecuteChanged();
            RunPowerTestCommand.RaiseCanExecuteChanged();
            RunBarcodeTestCommand.RaiseCanExecuteChanged();
        }


        private async Task StartStatusTestAsync()
        {
            await _activity.StartStatusTestAsync();
        }

        /// <summary>
        /// Starting a test is allowed only from Idle, UsbTestFailed or BarcodeTestFailed. In both
        /// failure states every test button is enabled, which fits the failure instruction to click
        /// any control to continue.
        /// </summary>
        private bool CanDo()
        {
            return ActBaseTestState == BaseTestState.IdleState
                   || ActBaseTestState == BaseTestState.UsbTestFailedState
                   || ActBaseTestState == BaseTestState.BarcodeTestFailedState;
        }

        public override Instruction Instruction
        {
            get
            {
                // IdleState has no case here and is resolved from the checklist state in the
                // default branch.
                switch (ActBaseTestState)
                {
                    case BaseTestState.LedBuzzerTestStartedState:
                        return new Instruction(
                            InMotionText.StatusTestInstruction,
                            InMotionText.ClickNextToStartTheTest);
                    case BaseTestState.BarcodeTestStartedState:
                        return new Instruction(
                            InMotionText.BarcodeTestInstruction,
                            InMotionText.ClickNextToStartTheTest);
                    case BaseTestState.BarcodeTestState:
                        return new Instruction(
                            InMotionText.TestIsRunning,
                            InMotionText.PleaseWait);
                    case BaseTestState.LedBuzzerTestRunningState:
                        return new Instruction(
                            InMotionText.StatusTestInstruction,
                            InMotionText.TestIsRunning);
                    case BaseTestState.LedBuzzerTestSelectResultState:
                        return new Instruction(
                            InMotionText.LedIndicatorAndBuzzerCriterion,
                            InMotionText.SelectPassedOrFailed);
                    case BaseTestState.UsbTestFailedState:
                    case BaseTestState.BarcodeTestFailedState:
                        // The device text follows a carriage return and is wrapped in double
                        // quotes. For a DeviceMessage of abc, the prefix line ends and the next
                        // line reads "abc" with the quotes.
                        return new Instruction(
                            InMotionText.MessageFromDevice + "\r\"" + DeviceMessage + "\"",
                            InMotionText.ClickAnyControlToContinue,
                            InstructionCharacter.Error);
                    case BaseTestState.UsbTestStartedState:
                        return new Instruction(
                            InMotionText.ConnectBothUsbSticks,
                            InMotionText.ClickNextInstruction);
                    case BaseTestState.RestMechanicsState:
                        return new Instruction(
                            InMotionText.ResetMechanics,
                            InMotionText.PleaseWait);
                    // Any other test state is valid only while the checklist is Started,
                    // ReadyToFinish or Finished. In any other checklist state, reading Instruction
                    // throws ArgumentOutOfRangeException.
                    default:
                        var state = _activity.State;
                        if (state == ChecklistActivityState.Started
                            || state == ChecklistActivityState.ReadyToFinish
                            || state == ChecklistActivityState.Finished)
                        {
                            return new Instruction(
                                InMotionText.ClickTheTestButton,
                                InMotionText.ClickFinishToEndTheTask);
                        }
                        throw new ArgumentOutOfRangeException();
                }
            }

        }


        /// <summary>
        /// As an async void method it returns at the first await, and the caller gets no task to
        /// wait on.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// Proceed is allowed in the three CanDo states and in the three Started states, where Next
        /// starts the prepared test. It is never allowed while validation errors exist.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActBaseTestState == BaseTestState.IdleState
                    || ActBaseTestState == BaseTestState.UsbTestFailedState
                    || ActBaseTestState == BaseTestState.UsbTestStartedState
                    || ActBaseTestState == BaseTestState.LedBuzzerTestStartedState
                    || ActBaseTestState == BaseTestState.BarcodeTestFailedState
                    || ActBaseTestState == BaseTestState.BarcodeTestStartedState) && !HasErrors;
        }

        /// <summary>
        /// Shows Next in the three Started states, where proceeding starts the test, and the base
        /// label in every other state.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActBaseTestState == BaseTestState.UsbTestStartedState
                    || ActBaseTestState == BaseTestState.LedBuzzerTestStartedState
                    || ActBaseTestState == BaseTestState.BarcodeTestStartedState)
                {
                    return Lars3.Properties.Text.Next;
                }
                else return base.ProceedLabel;
            }
        }





    }
}
