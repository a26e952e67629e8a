/*
 * Adapts a BarcodeRfIdTestActivity for a checklist view. It republishes the activity's test state,
 * results, errors and progress, and maps the test state to an on-screen instruction and proceed
 * label. Five commands forward to the activity's async reset and test methods, and all five are
 * gated by the same state check. Any property change on the activity makes the view re-read every
 * derived value and re-query every command, so nothing here caches state.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.AutoTests.BarcodeRfId
{
    public class BarcodeRfIdTestActivityViewModel : ChecklistActivityViewModel
    {
        public DelegateCommand ResetMechanicsAsyncCommand { get; }
        public DelegateCommand RunSmartSampleTestOuterAsyncCommand { get; }
        public DelegateCommand RunSmartSampleTestInnerAsyncCommand { get; }
        public DelegateCommand RunBarcodeTestOuterAsyncCommand { get; }
        public DelegateCommand RunBarcodeTestInnerAsyncCommand { get; }

        /// <summary>
        /// Every exposed value reads through this activity on each get. The view sees a new value
        /// only after _activity_PropertyChanged raises a notification.
        /// </summary>
        private readonly BarcodeRfIdTestActivity _activity;

        public BarcodeRfIdTestState ActBarcodeRfIdTestState => _activity.ActBarcodeRfIdTestState;
        public ObservableCollection<IInMotionTestStepResult> ResultsList => _activity.ResultsList;
        public ObservableCollection<IInMotionTestError> ErrorList => _activity.ErrorList;
        public int ActProgressValue => _activity.ActProgressValue;
        /// <summary>
        /// Used only to quote the device's reply in the failure instruction.
        /// </summary>
        private string DeviceMessage => _activity.DeviceMessage;


        /// <summary>
        /// The test state alone chooses the instruction. A failure shows the device text with the
        /// error character, a running test asks the user to wait, and a started test tells the user
        /// which service-box connection, outer or inner, to make before pressing Next.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                switch (ActBarcodeRfIdTestState)
                {
                    case BarcodeRfIdTestState.ResetMechanicsState:
                        return new Instruction(InMotionText.ResetMechanics, InMotionText.PleaseWait);
                    case BarcodeRfIdTestState.BarcodeOuterTestFailedState:
                    case BarcodeRfIdTestState.BarcodeInnerTestFailedState:
                    case BarcodeRfIdTestState.SmartSampleOuterTestFailedState:
                    case BarcodeRfIdTestState.SmartSampleInnerTestFailedState:
                        // The first line becomes MessageFromDevice, then a carriage return, then
                        // the device message wrapped in double quotes, so a device reply of X
                        // shows as "X" on its own line.
                        return new Instruction(
                            InMotionText.MessageFromDevice + "\r" + "\"" + DeviceMessage + "\"",
                            InMotionText.ClickAnyControlToContinue,
                            InstructionCharacter.Error);
                    case BarcodeRfIdTestState.BarcodeOuterTestRunningState:
                    case BarcodeRfIdTestState.BarcodeInnerTestRunningState:
                    case BarcodeRfIdTestState.SmartSampleOuterTestRunningState:
                    case BarcodeRfIdTestState.SmartSampleInnerTestRunningState:
                        return new Instruction(InMotionText.TestIsRunning, InMotionText.PleaseWait);
                    case BarcodeRfIdTestState.BarcodeOuterTestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceBoxBarcode,
                            InMotionText.OUTER) + ".",
                            InMotionText.ClickNextToStartTheTest);
                    case BarcodeRfIdTestState.BarcodeInnerTestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceBoxBarcode,
                            InMotionText.INNER),
                            InMotionText.ClickNextToStartTheTest);
                    case BarcodeRfIdTestState.SmartSampleOuterTestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceBoxSmartSample,
                            InMotionText.OUTER),
                            InMotionText.ClickNextToStartTheTest);
                    case BarcodeRfIdTestState.SmartSampleInnerTestStartedState:
                        return new Instruction(string.Format(InMotionText.ConnectServiceBoxSmartSample,
                            InMotionText.INNER),
                            InMotionText.ClickNextToStartTheTest);
                    // ReadyState and any state without a case land here. They get
                    // an instruction only in the activity's start, restart or last-step states;
                    // otherwise the getter throws, so a new test state needs a case above.
                    default:
                        switch (_activity.State)
                        {
                            case ChecklistActivityState.Started:
                            case ChecklistActivityState.ReadyToFinish:
                            case ChecklistActivityState.Finished:
                                return new Instruction(InMotionText.ClickTheTestButton,
                                    InMotionText.ClickFinishToEndTheTask);
                        }
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public BarcodeRfIdTestActivityViewModel(BarcodeRfIdTestActivity activity) : base(activity)
        {
            _activity = activity;

            // All five commands share CanDo, so they are enabled and disabled together. Each
            // lambda awaits the activity call, and the resulting state changes come back through
            // PropertyChanged.
            ResetMechanicsAsyncCommand =
                new DelegateCommand(async () => { await _activity.ResetMechanicsAsync(); }, CanDo);

            RunSmartSampleTestOuterAsyncCommand =
                new DelegateCommand(async () => { await _activity.StartSmartSampleOuterTestAsync(); }, CanDo);

            RunSmartSampleTestInnerAsyncCommand =
                new DelegateCommand(async () => { await _activity.StartSmartSampleInnerTestAsync(); }, CanDo);

            RunBarcodeTestOuterAsyncCommand =
                new DelegateCommand(async () => { await _activity.StartBarcodeOuterTestAsync(); }, CanDo);

            RunBarcodeTestInnerAsyncCommand =
                new DelegateCommand(async () => { await _activity.StartBarcodeInnerTestAsync(); }, CanDo);

            // This subscription is the only route by which activity changes reach the view.
            _activity.PropertyChanged += _activity_PropertyChanged;
        }

        /// <summary>
        /// The handler ignores e.PropertyName and raises every derived property on any change. The
        /// names are string literals, so renaming one of those properties means updating it here
        /// too.
        /// </summary>
        private void _activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("ActBarcodeRfIdTestState");
            RaisePropertyChanged("ResultsList");
            RaisePropertyChanged("ProceedLabel");
            RaisePropertyChanged("ActProgressValue");
            // ProceedCommand belongs to the base class. Re-querying it, together with the five
            // test commands, lets buttons re-enable as soon as the state leaves a running or reset
            // phase.
            ProceedCommand.RaiseCanExecuteChanged();
            RunBarcodeTestOuterAsyncCommand.RaiseCanExecuteChanged();
            ResetMechanicsAsyncCommand.RaiseCanExecuteChanged();
            RunBarcodeTestInnerAsyncCommand.RaiseCanExecuteChanged();
            RunSmartSampleTestOuterAsyncCommand.RaiseCanExecuteChanged();
            RunSmartSampleTestInnerAsyncCommand.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Returns true only in ReadyState or one of the four failed states. After a failure the
        /// user can retry any test or reset. During the reset, started and running states every
        /// test button stays disabled.
        /// </summary>
        private bool CanDo()
        {
            return ActBarcodeRfIdTestState == BarcodeRfIdTestState.ReadyState ||
                   ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeOuterTestFailedState ||
                   ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeInnerTestFailedState ||
                   ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleOuterTestFailedState ||
                   ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleInnerTestFailedState;
        }

        /// <summary>
        /// Shows the Next label in NotStartedState and the three listed started states. Every other
        /// state falls back to the base label.
        /// </summary>
        public override string ProceedLabel
        {
            get
            {
                if (ActBarcodeRfIdTestState == BarcodeRfIdTestState.NotStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeInnerTestStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleOuterTestStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleInnerTestStartedState)
                {
                    return Lars3.Properties.Text.Next;
                }
                return base.ProceedLabel;
            }
        }

        /// <summary>
        /// The method is async void to match the base signature. The outcome is not returned here
        /// and reaches the view only through the activity's PropertyChanged events.
        /// </summary>
        public override async void Proceed()
        {
            await _activity.Proceed();
        }

        /// <summary>
        /// Accepts CanDo's five states plus NotStartedState and the three started states that show
        /// Next. Even in those states, proceeding is refused while HasErrors is true.
        /// </summary>
        public override bool CanProceed()
        {
            return (ActBarcodeRfIdTestState == BarcodeRfIdTestState.ReadyState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.NotStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeInnerTestStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleOuterTestStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleInnerTestStartedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeOuterTestFailedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.BarcodeInnerTestFailedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleOuterTestFailedState ||
                    ActBarcodeRfIdTestState == BarcodeRfIdTestState.SmartSampleInnerTestFailedState) && !HasErrors;
        }
    }
}
