/*
 * A view model for the DMM activity that adds module selection to the test commands. It exposes
 * the activity's module list and binds SelectedModuleIndex to the activity's property of the same
 * name through a registered property. The two test commands are disabled while a test runs, and
 * starting one switches off selectability. Every activity property change refreshes the commands,
 * the instruction, the selected index and IsSelectable. The instruction asks the user to pick a
 * module only when there is more than one module and selection is still allowed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Instruction = PRIRONOR.Lars3.Style.Controls.Instruction;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.Dmm
{
    
    public class DmmTestsActivityViewModel : ChecklistActivityViewModel
    {
        
        private readonly DmmTestsActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunStirrerTestAsyncCommand { get; }
        public DelegateCommand RunDigitalInputTestAsyncCommand { get; }
        
        public ObservableCollection<string> ModuleList => _activity.ModuleList;
        /// <summary>
        /// The getter and setter go through the property registered against the activity in the
        /// constructor. They raise SelectedModuleIndex so the view picks up the new index.
        /// </summary>
        public int SelectedModuleIndex
        {
            get => GetProperty<int>("SelectedModuleIndex");
            set
            {
                SetProperty("SelectedModuleIndex", value);
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }
        
        public bool TestIsRunning => _activity.TestIsRunning;
        
        public DmmTestsActivityViewModel(DmmTestsActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            
            RunDigitalInputTestAsyncCommand = new DelegateCommand(async () => await StartFunctionTestJob(NineFocusTest.DigitalInputTest), CanDo);
            RunStirrerTestAsyncCommand = new DelegateCommand(async () => await StartFunctionTestJob(NineFocusTest.StirrerTest), CanDo);
            // Links this view model's SelectedModuleIndex to the activity property of the same
            // name, so a selection made in the view reaches the channel lookup in the activity.
            RegisterProperty<int>(_activity, "SelectedModuleIndex");
            LinkCommand = new DelegateCommand(Link);
            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Because IsSelectable has no notifying setter, its change becomes visible only through
        /// this handler. That happens when the activity raises TestIsRunning after a test starts.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            RunDigitalInputTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("SelectedModuleIndex");
            RaisePropertyChanged("IsSelectable");
        }
        
        public override bool CanProceed() => _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;

        
        public override Instruction Instruction
        {
            get
            {
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }
                

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // For example, with two modules and no test started yet, the selection
                        // text is shown. Once a test starts, IsSelectable is false, and the plain
                        // button text is shown instead. With one module, the plain text is always
                        // shown.
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);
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
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
        
        /// <summary>
        /// The setter raises no notification, and this class only assigns false to it, in
        /// StartFunctionTestJob.
        /// </summary>
        public bool IsSelectable { get; set; } = true;
        
        private async Task StartFunctionTestJob(NineFocusTest test)
        {
            try
            {
                // This is set before the test starts. The activity then raises TestIsRunning,
                // which lets the handler announce the change to the view.
                IsSelectable = false;
                await _activity.StartFunctionTestJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
            }
            catch (Exception )
            {

            }           
        }
    }
}
