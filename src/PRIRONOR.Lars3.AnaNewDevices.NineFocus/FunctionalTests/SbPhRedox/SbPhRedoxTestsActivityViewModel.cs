/*
 * Exposes the SbPhRedox activity's module and tool lists, selected indices and running flag to the
 * view, with one command per test. Each command awaits the activity's StartAdjustmentJob and is
 * enabled by CanDo only while no test runs and there are no validation errors. Every activity
 * property change and every change in validation errors re-raises the commands' CanExecute and the
 * Instruction text. The three selected indices are registered against the activity under the same
 * property names.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.SbPhRedox
{
    /// <summary>
    /// View model for the SbPhRedox function-test page; most state is read through from the
    /// activity.
    /// </summary>
    public class SbPhRedoxTestsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly SbPhRedoxTestsActivity _activity;
        private readonly IMediaManager _mediaManager;
        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Read straight from the activity; Instruction sees a new value on the next activity
        /// property change.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        public DelegateCommand RunSbDesPhRedoxMvAsyncCommand { get; }
        public DelegateCommand RunSbDesPhRedoxNtc30KΩAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;
        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;

        public int SelectedModuleIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }        

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;
        public bool TestIsRunning => _activity.TestIsRunning;
        /// <summary>
        /// Stays true until the first test run returns; afterwards Instruction no longer offers the
        /// module-selection text.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public SbPhRedoxTestsActivityViewModel(SbPhRedoxTestsActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // Both test commands share CanDo, so starting either disables both until TestIsRunning
            // drops.
            RunSbDesPhRedoxMvAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxMvFunctionTest), CanDo);
            RunSbDesPhRedoxNtc30KΩAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxNtc30kFunctionTest), CanDo);
            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrNtc30kIndex));
            LinkCommand = new DelegateCommand(Link);
            // Every activity property change, for example TestIsRunning toggling, refreshes
            // commands and Instruction.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += SbPhRedoxTestsActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Validation errors affect CanDo and CanProceed, so all three commands are re-evaluated.
        /// </summary>
        private void SbPhRedoxTestsActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxMvAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunSbDesPhRedoxMvAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
        }

        /// <summary>
        /// Proceeding is blocked while a test runs or errors exist; the mandatory-test check is
        /// always true.
        /// </summary>
        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Priority: missing tool files first, then a running test, then the activity state. E.g.
        /// with tool files present and a test running after NeedsDeviceGuiAttention was set, the
        /// button instruction is shown.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (!_activity.HasAllToolFiles)
                {
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "",
                        InstructionCharacter.Information);
                }
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.ClickTheTestButtons, " ");
                    }
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");

                }
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.ReadyToFinish:
                        // The selection prompt appears only with more than one module and before
                        // any test has run.
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);

                    default:
                        // States other than the three above have no instruction and throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // Opens the document registered under this key.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Returns once the activity's run completes; IsSelectable is cleared after the first test,
        /// and exceptions are swallowed here.
        /// </summary>
        private async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The link is offered only if the media manager can find the same document key used by
        /// Link.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
