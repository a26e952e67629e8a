/*
 * Drives the screen for a checklist step in which the user starts individual device function
 * tests. Each test button is a command that passes a NineFocusTest value to the activity's
 * StartFunctionTestJob, and it can run only while no test is running. The view model listens to
 * every property change on the activity, then re-queries all command states and re-raises
 * Instruction and Remark. This keeps the buttons, the proceed button and the instruction text in
 * step with the activity's running state. Proceeding requires every mandatory test to be done, no
 * test running and no validation errors.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests
{
    public class FunctionTestsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly FunctionTestsActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }
        /// <summary>
        /// Read-only pass-through, used by Instruction to choose the prompt shown while a test
        /// runs.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        public DelegateCommand RunDisplayColorTestAsyncCommand { get; }
        public DelegateCommand RunDisplayTouchTestAsyncCommand { get; }
        public DelegateCommand RunBeepTestAsyncCommand { get; }
        public DelegateCommand RunEthernetTestAsyncCommand { get; }
        public DelegateCommand RunStirrerTestAsyncCommand { get; }
        public DelegateCommand RunHardKeyTestAsyncCommand { get; }
        public DelegateCommand RunUsbTestAsyncCommand { get; }
        public DelegateCommand RunDigitalInputTestAsyncCommand { get; }
        public DelegateCommand RunPressureSensorTestAsyncCommand { get; }


        /// <summary>
        /// Read from the activity on every access, and shared by CanDo and CanProceed. This class
        /// raises no change notification for it itself.
        /// </summary>
        public bool TestIsRunning => _activity.TestIsRunning;



        public FunctionTestsActivityViewModel(FunctionTestsActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Each test command awaits its job inside the lambda. The CanDo predicate disables
            // every test button while TestIsRunning is true, so a second test cannot be started
            // from this screen during a run.
            RunDisplayColorTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.DisplayColorTest);
            }, CanDo);
            RunDisplayTouchTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.DisplayTouchTest);
            }, CanDo);
            RunBeepTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.BeepTest);
            }, CanDo);
            RunEthernetTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.EthernetTest);
            }, CanDo);
            RunUsbTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.UsbTest);
            }, CanDo);
            RunHardKeyTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.HardKeysTest);
            }, CanDo);
            RunDigitalInputTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.DigitalInputTest);
            }, CanDo);

            RunStirrerTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.StirrerTest);
            }, CanDo);
            RunPressureSensorTestAsyncCommand = new DelegateCommand(async () =>
            {
                await StartFunctionTestJob(NineFocusTest.PressureSensorTest);
            }, CanDo);

            // The link command has no CanExecute predicate, so it stays enabled. HasLink tells the
            // view whether the document exists.
            LinkCommand = new DelegateCommand(Link);
           

            // This subscription drives all the CanExecute refreshes below. It is not removed in
            // this class, so the activity keeps a reference to this view model.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Reacts to any property of the activity, whatever e.PropertyName is, by re-querying all
        /// nine test commands and the proceed command.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunDisplayColorTestAsyncCommand.RaiseCanExecuteChanged();
            RunDisplayTouchTestAsyncCommand.RaiseCanExecuteChanged();
            RunBeepTestAsyncCommand.RaiseCanExecuteChanged();

            RunEthernetTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            RunHardKeyTestAsyncCommand.RaiseCanExecuteChanged();
            RunUsbTestAsyncCommand.RaiseCanExecuteChanged();
            RunDigitalInputTestAsyncCommand.RaiseCanExecuteChanged();

            RunPressureSensorTestAsyncCommand.RaiseCanExecuteChanged();

            ProceedCommand.RaiseCanExecuteChanged();
            // Instruction and Remark are computed from activity state on each read, so the view
            // must be told to read them again.
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(Remark));

        }


        public override bool CanProceed()
        {
            // Example: all mandatory tests are done but one is still running. TestIsRunning is
            // true, so proceeding stays blocked until the activity reports that the run has ended.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public override Instruction Instruction
        {
            get
            {
                // A running test takes precedence over the checklist state.
                if (_activity.TestIsRunning)
                {
                    // When the device itself needs the user's attention, show the check-and-test
                    // prompt with a single space as the second text.
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }
                    // Otherwise show the waiting message, followed by two line breaks, as the only
                    // text.
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult +"\r\n\r\n");
                }
                // All three handled states give the same instruction. Any other state throws
                // ArgumentOutOfRangeException to whoever reads the property.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // The same key string is used by HasLink, so both must match for the button's
            // visibility and its action to agree.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning;
        }

        private async Task StartFunctionTestJob(NineFocusTest test)
        {
            try
            {
                // Any exception from the job is caught and dropped below. In that case the
                // ProceedCommand refresh is skipped, and the refresh is left to the activity's
                // property-changed events.
                await _activity.StartFunctionTestJob(test);

                ProceedCommand.RaiseCanExecuteChanged();
            }
            catch (Exception)
            {
                // ignored
            }
        }


        /// <summary>
        /// Queried on each read; no change notification is raised for it here.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }

}
