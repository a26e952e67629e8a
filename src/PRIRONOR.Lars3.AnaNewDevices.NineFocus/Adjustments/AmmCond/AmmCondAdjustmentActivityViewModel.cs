/*
 * Binds the AMM Cond adjustment step to the UI. Two commands start the internal and external NTC
 * 30 kΩ jobs on the activity, and the module and tool selections are registered against the
 * activity properties of the same names. Every activity property change and every error change
 * re-evaluates both commands, ProceedCommand and Instruction, so the buttons disable while a test
 * runs. Instruction checks in a fixed order: missing tool files first, then a running test, then
 * the selection or adjustment prompt.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.AmmCond
{
    public class AmmCondAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        private readonly AmmCondAdjustmentActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }
        /// <summary>
        /// Set by the activity when a job starts, and read only inside Instruction.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        public DelegateCommand RunInclNtc30kAdjustmentAsyncCommand { get; }
        public DelegateCommand RunExternalNtc30kAdjustmentAsyncCommand { get; }
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        /// <summary>
        /// The value is held by the base view model under this name and registered with the
        /// activity in the constructor. The setter also raises PropertyChanged itself.
        /// </summary>
        public int SelectedModuleIndex
        {
            get => GetProperty<int>(nameof(SelectedModuleIndex));
            set
            {
                SetProperty(nameof(SelectedModuleIndex), value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedToolSnrIndex
        {
            get => GetProperty<int>(nameof(SelectedToolSnrIndex));
            set
            {
                SetProperty(nameof(SelectedToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedToolSnrIndex));
            }
        }

        public List<string> ToolFilesSnrList => _activity.ToolFilesSnrList;
        /// <summary>
        /// Stays true until the first job started from this view model returns. While it is true
        /// and more than one module is listed, Instruction asks for a selection first.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public bool TestIsRunning => _activity.TestIsRunning;

        public AmmCondAdjustmentActivityViewModel(AmmCondAdjustmentActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Both commands share CanDo, so neither can start while a test runs or validation
            // errors exist.
            RunInclNtc30kAdjustmentAsyncCommand = new DelegateCommand(async () => { await StartAdjustmentJob(NineFocusTest.InclNtc30kAdjustment); }, CanDo);
            RunExternalNtc30kAdjustmentAsyncCommand = new DelegateCommand(async () => { await StartAdjustmentJob(NineFocusTest.ExternalNtc30kAdjustment); }, CanDo);

            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrIndex));

            LinkCommand = new DelegateCommand(Link);

            // Any activity property change, TestIsRunning included, refreshes the command states,
            // the instruction and both selection indexes.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += AmmCondAdjustmentActivityViewModel_ErrorChanged;
        }

        private void AmmCondAdjustmentActivityViewModel_ErrorChanged(object? sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunInclNtc30kAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        private void ActivityOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RunInclNtc30kAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrIndex));
        }

        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public override Instruction Instruction
        {
            get
            {
                // A missing tool file outranks every other message, even while a test runs.
                if (!_activity.HasAllToolFiles)
                {
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Warning);
                }

                if (_activity.TestIsRunning)
                {
                    // Both jobs set NeedsDeviceGuiAttention, so during their runs the
                    // check-and-adjust text is shown.
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndAdjustInstruction, " ");
                    }
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.AwaitingStart:
                        // With two modules listed and no job started, the user is asked to select
                        // first. With one module, or after a job has returned, the
                        // adjustment-button prompt appears instead.
                        return ModuleList.Count > 1 && IsSelectable
                            ? new Instruction(NineFocusText.ClickTheWithSelectionButton, Text.ClickFinishInstruction)
                            : new Instruction(NineFocusText.ClickTheAdjustmentButtons, Text.ClickFinishInstruction);

                    // Any other activity state makes the getter throw ArgumentOutOfRangeException.
                    default: throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // Opens the document stored under this key; HasLink reports whether the same key is
            // available.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        private async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                // The activity catches its own job errors, so these lines also run after a failed
                // job and lock the module selection after the first attempt.
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
                //ignore
            }
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
