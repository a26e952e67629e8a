/*
 * View model for the AmmCond checklist activity. Four commands each start one NineFocusTest
 * through StartJob, and all are gated by CanDo. Activity property changes and validation error
 * changes both refresh every command's CanExecute and the Instruction text. The selection indexes
 * are registered with the activity through the base class. After the first successful test start,
 * module selection is locked by clearing IsSelectable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmCond
{
    public class AmmCondTestsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly AmmCondTestsActivity _activity;

        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunInternalNtc30kAsyncCommand { get; }

        public DelegateCommand RunExternalNtc30kAsyncCommand { get; }

        public DelegateCommand RunConductivityTestAsyncCommand { get; }

        public DelegateCommand RunStirrerTestAsyncCommand { get; }

        /// <summary>
        /// The test buttons are hidden while the activity runs inside a workflow.
        /// </summary>
        public bool ShowButtons => !_activity.IsPartOfAWorkflow;

        
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public int SelectedModuleIndex
        {
            get => GetProperty(() => SelectedModuleIndex);
            set
            {
                SetProperty(() => SelectedModuleIndex, value);
                RaisePropertyChanged(() => SelectedModuleIndex);
            }
        }

        public int SelectedMeterToolSnrIndex
        {
            get => GetProperty(() => SelectedMeterToolSnrIndex);
            set
            {
                SetProperty(() => SelectedMeterToolSnrIndex, value);
                RaisePropertyChanged(() => SelectedMeterToolSnrIndex);
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get => GetProperty(() => SelectedMeterTool2SnrIndex);
            set
            {
                SetProperty(() => SelectedMeterTool2SnrIndex, value);
                RaisePropertyChanged(() => SelectedMeterTool2SnrIndex);
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get => GetProperty(() => SelectedIsfetToolSnrIndex);
            set
            {
                SetProperty(() => SelectedIsfetToolSnrIndex, value);
                RaisePropertyChanged(() => SelectedIsfetToolSnrIndex);
            }
        }

        public List<string> MeterToolFilesSnrList => _activity.MeterToolFilesSnrList;

        public List<string> IsfetToolFilesSnrList => _activity.IsfetToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        /// <summary>
        /// The first test that starts successfully sets this to false, which changes the
        /// Instruction text.
        /// </summary>
        public bool IsSelectable { get; set; } = true;


        public AmmCondTestsActivityViewModel(AmmCondTestsActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            RunConductivityTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.ConductivityFunctionTest), CanDo);
            RunInternalNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.InternalNtc30kFunctionTest), CanDo);
            RunExternalNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.ExternalNtc30kFunctionTest), CanDo);
            RunStirrerTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.StirrerTest), CanDo);

            // The four selection indexes are registered with the activity by name, through the
            // base class.
            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedIsfetToolSnrIndex));

            LinkCommand = new DelegateCommand(Link);

            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += AmmCondTestsActivityViewModel_ErrorsChanged;
        }

        

        private void AmmCondTestsActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunInternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunConductivityTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => Instruction);
        }

        /// <summary>
        /// The handler does not filter by property name. Every activity change refreshes all
        /// command states, the Instruction, and several bound properties.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunInternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunConductivityTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => Instruction);
            RaisePropertyChanged(() => SelectedModuleIndex);
            RaisePropertyChanged(() => SelectedMeterToolSnrIndex);
            RaisePropertyChanged(() => SelectedIsfetToolSnrIndex);
            RaisePropertyChanged(() => ShowButtons);
        }

        public override bool CanProceed()
        {
            // Finishing needs all mandatory tests done, no test running, and no validation errors.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }


        public override Instruction Instruction
        {
            get
            {
                // A missing tool file takes precedence over every other message, even while a test
                // runs.
                if (!_activity.HasAllToolFiles)
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Error);

                if (_activity.TestIsRunning)
                {
                    // A pause causes the device to show the GUI and needs user attention: Check the display and press ok.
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
                        // Example: with two modules and no test started yet, the selection
                        // instruction is shown. After the first successful StartJob, IsSelectable
                        // is false, so the plain button instruction is shown.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction);

                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);

                    default:
                        // Any other checklist state throws from this getter.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // This uses the same document key that HasLink checks, so the link only works when the
            // media manager reports the document available.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Command lambdas call this method without anyone observing the result. Exceptions are
        /// swallowed here, and on failure IsSelectable stays true, so the module can still be
        /// changed.
        /// </summary>
        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                // Once any test has started, the module choice is fixed for the rest of the
                // activity.
                IsSelectable = false;
                RaisePropertyChanged(()=>IsSelectable);
            }
            catch(Exception)
            {
                //ignore
            }
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
