/*
 * Exposes an activity's function tests to the view as four commands, each of which runs a named
 * test through the activity's StartJob and is enabled only while no test runs and there are no
 * validation errors. The lists, the running state and the tool-file status are read straight from
 * the activity. Property changes on the activity and error changes on this view model both
 * re-check every command and the proceed button, and re-raise the Instruction text. Instruction is
 * chosen by priority: missing tool files, then a running test, then the checklist state.
 */
using Prism.Commands;
using System;
using static PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties.NineFocusText;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using static PRIRONOR.Lars3.Balance.Properties.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmPhRedoxIon
{
    /// <inheritdoc />
    /// <summary>
    /// This viewmodel is the viewmodel used for viewing the activity in the LARS3-WPF
    /// application
    /// </summary>
    public class AmmPhRedoxIonTestsActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Source of the module and tool lists, the running state and the tool-file status, and the
        /// object that actually runs each test.
        /// </summary>
        private readonly AmmPhRedoxIonTestsActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }
        /// <summary>
        /// Read only while a test is running, to pick between the button prompt and the waiting
        /// text.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunPhMvFunctionTestAsyncCommand { get; }
        public DelegateCommand AmmPhRedoxIonPhNtc30kFunctionTestAsyncCommand { get; }
        public DelegateCommand RunPt1000FunctionTestAsyncCommand { get; }
        public DelegateCommand RunStirrerTestAsyncCommand { get; }

        /// <summary>
        /// Starts true and becomes false after the first test job completes without throwing. From
        /// then on Instruction shows the plain button text, even when several modules are listed.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        //Module list for list box
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        //VoltMeter ToolSnr
        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;
        /// <summary>
        /// Hidden when the activity runs inside a workflow.
        /// </summary>
        public bool ShowButtons => !_activity.IsPartOfAWorkflow;

        public int SelectedModuleIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                // The change is raised explicitly after SetProperty so that bindings to this
                // property refresh.
                RaisePropertyChanged();
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        public AmmPhRedoxIonTestsActivityViewModel(AmmPhRedoxIonTestsActivity activity, IMediaManager mediaManager) :
                base(activity) //base is the ChecklistActivityViewModel
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // The async lambda is not awaited by DelegateCommand, so StartJob catches every
            // exception itself. CanDo gates all four commands.
            RunPhMvFunctionTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmPhRedoxIonMvFunctionTest), CanDo);
            AmmPhRedoxIonPhNtc30kFunctionTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest), CanDo);
            RunPt1000FunctionTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest), CanDo);
            RunStirrerTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.StirrerTest), CanDo);
            
            // nameof yields only the member name, so these are the same names as the view model's
            // own index properties.
            RegisterProperty<int>(_activity, nameof(_activity.SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(_activity.SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(_activity.SelectedToolSnrNtc30kIndex));
            RegisterProperty<int>(_activity, nameof(_activity.SelectedToolSnrPt1000Index));
            LinkCommand = new DelegateCommand(Link);

            // Any change on the activity refreshes all commands, the instruction and the four
            // selection indices, whichever property actually changed.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += AmmPhRedoxIonTestsActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// HasErrors is part of both CanDo and CanProceed, so every command must be re-checked when
        /// errors change.
        /// </summary>
        private void AmmPhRedoxIonTestsActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();

            RunPhMvFunctionTestAsyncCommand.RaiseCanExecuteChanged();
            AmmPhRedoxIonPhNtc30kFunctionTestAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000FunctionTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(Instruction));
        }
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunPhMvFunctionTestAsyncCommand.RaiseCanExecuteChanged();
            AmmPhRedoxIonPhNtc30kFunctionTestAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000FunctionTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));

        }

        /// <summary>
        /// Decides if the proceed button can be clicked.
        /// </summary>
        /// <returns><c>true</c> if the proceed button can be clicked.</returns>
        public override bool CanProceed() => _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;

        /// <summary>
        /// The instruction text.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                // Missing tool files outrank a running test, so the error text shows even during a
                // run.
                if (!_activity.HasAllToolFiles)
                    return new Instruction(ServiceToolFileMissingInstruction, "", InstructionCharacter.Error);
                if (_activity.TestIsRunning)
                    return NeedsDeviceGuiAttention? 
                        new Instruction(ClickTheTestButtons, " ")
                        : new Instruction(TestIsRunningWaitingForTheResult +"\r\n\r\n");

                // For example, in state Started with three modules and IsSelectable true, the
                // selection prompt is returned; once a test has completed, IsSelectable is false
                // and the plain button prompt is used. Any other state makes the getter throw.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        return ModuleList.Count > 1 && IsSelectable ? 
                            new Instruction(ClickTheTestWithSelectionButton, ClickFinishInstruction)
                        : new Instruction(ClickTheTestButtons, ClickFinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        private void Link()
        {
            // Uses the same fixed key that HasLink checks, so the link is only useful when HasLink
            // is true.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        private async Task StartJob(NineFocusTest test)
        {

            try
            {
                await _activity.StartJob(test);
                // A finished test may complete the mandatory set, so proceed availability is
                // re-evaluated.
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                // Raised by hand because IsSelectable is a plain auto-property with no
                // notification of its own.
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
            }
            
        }
        /// <summary>
        /// Queried on each read, so the result reflects the media manager at binding time.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
