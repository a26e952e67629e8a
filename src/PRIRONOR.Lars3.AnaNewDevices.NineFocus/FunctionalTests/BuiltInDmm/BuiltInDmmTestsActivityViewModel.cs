/*
 * A view model for the built-in DMM checklist activity. It exposes two commands that start the
 * digital input test and the stirrer test on the wrapped activity, a link command that opens a
 * document through the media manager, and an instruction text chosen from the activity's running
 * flag and state. The constructor subscribes to the activity's PropertyChanged event, so every
 * change on the activity re-evaluates command availability and the instruction. The test commands
 * are disabled while a test runs. Proceeding requires the activity's mandatory-test check to pass,
 * no running test and no errors.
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
using Instruction = PRIRONOR.Lars3.Style.Controls.Instruction;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.BuiltInDmm
{
    
    public class BuiltInDmmTestsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly BuiltInDmmTestsActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunDmmDigitalInputTestAsyncCommand { get; }
        public DelegateCommand RunStirrerTestAsyncCommand { get; }
        
        public bool TestIsRunning => _activity.TestIsRunning;
        
        public BuiltInDmmTestsActivityViewModel(BuiltInDmmTestsActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            
            // Both test commands share CanDo as their can-execute predicate, so they are enabled
            // only while no test is running. They are re-queried from ActivityOnPropertyChanged
            // through RaiseCanExecuteChanged.
            RunDmmDigitalInputTestAsyncCommand = new DelegateCommand(async () => await StartFunctionTestJob(NineFocusTest.DigitalInputTest), CanDo);
            RunStirrerTestAsyncCommand = new DelegateCommand(async () => await StartFunctionTestJob(NineFocusTest.StirrerTest), CanDo);
            LinkCommand = new DelegateCommand(Link);
            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// This handler ignores the property name. Any change on the activity, such as a
        /// TestIsRunning toggle or a state change, refreshes both test commands, the proceed
        /// command and the Instruction binding.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunDmmDigitalInputTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("Instruction");
        }
        
        public override bool CanProceed() => _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;

        
        public override Instruction Instruction
        {
            get
            {
                // While a test runs, NeedsDeviceGuiAttention picks the text. It shows the
                // check-and-test instruction when the device needs the user, and otherwise the
                // waiting text followed by two line breaks.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }
                

                // AwaitingStart, Started and ReadyToFinish all produce the same click-the-test
                // instruction. Any other state throws.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        return new Instruction(NineFocusText.ClickTheTestButton, Text.ClickFinishInstruction);
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(NineFocusText.ClickTheTestButton, Text.ClickFinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        

        
        
        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning;
        }
        /// <summary>
        /// This is evaluated on every read by asking the media manager whether the same document
        /// key used by Link is available.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");

        /// <summary>
        /// After the activity's test call returns, ProceedCommand is refreshed. Exceptions from the
        /// activity are caught here, so they do not escape the async command lambda.
        /// </summary>
        private async Task StartFunctionTestJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartFunctionTestJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
            }
            catch (Exception )
            {

            }           
        }
    }
}
