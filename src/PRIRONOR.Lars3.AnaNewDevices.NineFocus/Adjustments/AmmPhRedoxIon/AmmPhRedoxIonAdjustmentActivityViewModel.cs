/*
 * Binds the AmmPhRedoxIon adjustment activity to the UI. Three commands start the PhMv, Ntc30k and
 * Pt1000 jobs through the activity, and four selection indexes are registered against the activity
 * so that module and tool choices reach it. Every activity property change re-evaluates the
 * commands and re-raises Instruction and the indexes, so the screen follows TestIsRunning as jobs
 * start and end. Instruction chooses the prompt from tool file presence, the running state and the
 * activity state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.AmmPhRedoxIon
{
    public class AmmPhRedoxIonAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Cleared after the first job returns, so the module selection prompt appears only before
        /// any adjustment has been started.
        /// </summary>
        public bool IsSelectable { get; set; } = true;
        private readonly AmmPhRedoxIonAdjustmentActivity _activity;
        public DelegateCommand LinkCommand { get; }
        private readonly IMediaManager _mediaManager;

        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        public DelegateCommand RunPhMvAdjustmentAsyncCommand { get; }
        public DelegateCommand RunAmmPhRedoxIonNtc30KΩAsyncCommand { get; }
        public DelegateCommand RunPt1000AdjustmentAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;

        /// <summary>
        /// Read and written through GetProperty/SetProperty under the name registered against the
        /// activity in the constructor; the same holds for the three tool indexes below.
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

        public int SelectedVoltMeterToolSnrIndex
        {
            get => GetProperty<int>(nameof(SelectedVoltMeterToolSnrIndex));
            set
            {
                SetProperty(nameof(SelectedVoltMeterToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get => GetProperty<int>(nameof(SelectedToolSnrNtc30kIndex));
            set
            {
                SetProperty(nameof(SelectedToolSnrNtc30kIndex), value);
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get => GetProperty<int>(nameof(SelectedToolSnrPt1000Index));
            set
            {
                SetProperty(nameof(SelectedToolSnrPt1000Index), value);
                RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
            }
        }

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        public AmmPhRedoxIonAdjustmentActivityViewModel(
          AmmPhRedoxIonAdjustmentActivity activity,
          IMediaManager mediaManager)
          : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // All three commands share CanDo, so starting any job disables all of them until
            // TestIsRunning clears.
            RunPhMvAdjustmentAsyncCommand = new DelegateCommand(async () =>
            {
                await StartAdjustmentJob(NineFocusTest.PhMvAdjustment);
            }, CanDo);
            RunAmmPhRedoxIonNtc30KΩAsyncCommand = new DelegateCommand(async () =>
            {
                await StartAdjustmentJob(NineFocusTest.PhNtc30kAdjustment);
            }, CanDo);
            RunPt1000AdjustmentAsyncCommand = new DelegateCommand(async () =>
            {
                await StartAdjustmentJob(NineFocusTest.Pt1000Adjustment);
            }, CanDo);
            // Registration is by name; the nameof values match the activity's properties of the
            // same names.
            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrNtc30kIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrPt1000Index));

            LinkCommand = new DelegateCommand(Link);
            // Activity changes such as TestIsRunning drive command availability; without this
            // handler the buttons would not re-enable when a job ends.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += AmmPhRedoxIonAdjustmentActivityViewModel_ErrorChanged;
        }

        /// <summary>
        /// Validation errors feed both CanDo and CanProceed, so every command and the instruction
        /// are refreshed.
        /// </summary>
        private void AmmPhRedoxIonAdjustmentActivityViewModel_ErrorChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunPhMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunAmmPhRedoxIonNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000AdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunPhMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunAmmPhRedoxIonNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000AdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
        }

        /// <summary>
        /// AreAllMandatoryTestsDone is always true, so Proceed is blocked only while a job runs or
        /// errors exist.
        /// </summary>
        public override bool CanProceed() => _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;

        public override Instruction Instruction
        {
            get
            {
                // Missing tool files take priority over every other prompt, even while a test
                // runs.
                if (!_activity.HasAllToolFiles)
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Warning);

                if (TestIsRunning)
                {
                    // Each of the three job cases in the activity sets NeedsDeviceGuiAttention, so
                    // a running job shows the check-and-adjust prompt.
                    return NeedsDeviceGuiAttention ?
                        new Instruction(NineFocusText.CheckAndAdjustInstruction, " ") :
                        new Instruction($"{NineFocusText.TestIsRunningWaitingForTheResult}\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // With more than one module and no job started yet, the user is asked to
                        // choose a module first; with a single module, index 0 is used.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(NineFocusText.ClickTheWithSelectionButton, Text.ClickFinishInstruction);
                        return new Instruction(NineFocusText.ClickTheAdjustmentButtons, Text.ClickFinishInstruction);
                    default:
                        // States other than the three listed throw.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Opens the document stored under this key; HasLink checks availability under the same
        /// key.
        /// </summary>
        private void Link() => _mediaManager.OpenDocument("CleaningSopDocumentNumber");

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Awaits the whole job, including the executor run. The activity records its own failures;
        /// anything it still throws is swallowed here, and IsSelectable is then left unchanged.
        /// </summary>
        private async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged("IsSelectable");
            }
            catch (Exception)
            {
            }
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
