/*
 * Exposes the SbDesPhRedox adjustment activity to the view. Two commands start the mV and NTC 30
 * kΩ jobs, while the module list, the tool lists and the selected indexes come from the activity.
 * Every property change on the activity, and every change in validation errors, re-evaluates the
 * run and proceed commands and the shown instruction. The instruction is chosen in priority order:
 * missing tool files, then a running test, then a prompt based on the activity state and on
 * whether a module can still be chosen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.SbDesPhRedox
{
    /// <exclude />
    public class
           SbDesPhRedoxAdjustmentActivityViewModel : ChecklistActivityViewModel
    {
        /// <exclude />
        private readonly DelegateCommand linkCommand;

        /// <exclude />
        public DelegateCommand LinkCommand
        {
            get { return linkCommand; }
        }

        /// <exclude />
        private readonly SbDesPhRedoxAdjustmentActivity _activity;

        /// <exclude />
        private readonly IMediaManager _mediaManager;

        /// <exclude />
        private bool NeedsDeviceGuiAttention
        {
            get { return _activity.NeedsDeviceGuiAttention; }
        }

        /// <exclude />
        public DelegateCommand RunSbDesPhRedoxMvAdjustmentAsyncCommand { get; }

        /// <exclude />
        public DelegateCommand RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand { get; }

        /// <exclude />
        public bool IsSelectable { get; set; } = true;


        /// <exclude />
        public ObservableCollection<string> ModuleList
        {
            // Returns the activity's own collection instance, so modules added there appear here.
            get { return _activity.ModuleList; }
        }

        /// <exclude />
        public List<string> ToolFilesMeterSnrList
        {
            get { return _activity.ToolFilesMeterSnrList; }
        }

        /// <exclude />
        public int SelectedModuleIndex
        {
            // Registered against the activity by name in the constructor; the extra
            // RaisePropertyChanged notifies the view after SetProperty.
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        /// <exclude />
        public int SelectedVoltMeterToolSnrIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            }
        }

        /// <exclude />
        public int SelectedToolSnrNtc30kIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            }
        }

        /// <exclude />
        public List<string> VoltMeterToolFilesSnrList
        {
            get { return _activity.VoltMeterToolFilesSnrList; }
        }

        /// <exclude />
        public bool TestIsRunning
        {
            get { return _activity.TestIsRunning; }
        }

        /// <exclude />
        public SbDesPhRedoxAdjustmentActivityViewModel(
            SbDesPhRedoxAdjustmentActivity activity,
            IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // Both run commands share CanDo, so neither can start while a test runs or errors
            // exist.
            RunSbDesPhRedoxMvAdjustmentAsyncCommand = new DelegateCommand(async () =>
            {
                await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxMvAdjustment);
            }, CanDo);

            RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand = new DelegateCommand(async () =>
            {
                await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxNtc30kAdjustment);
            }, CanDo);
            // Links the three selected indexes to the activity properties of the same names.
            RegisterProperty<int>(activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(activity, nameof(SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(activity, nameof(SelectedToolSnrNtc30kIndex));
            linkCommand = new DelegateCommand(Link);
            // Any activity change, such as TestIsRunning toggling, refreshes the commands, the
            // instruction and the indexes.
            activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += SbDesPhRedoxAdjustmentActivityViewModel_ErrorChanged;
        }


        private void SbDesPhRedoxAdjustmentActivityViewModel_ErrorChanged(object sender,
            DataErrorsChangedEventArgs e)
        {
            // New or cleared validation errors change CanDo and CanProceed, so all three commands
            // are re-queried.
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunSbDesPhRedoxMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
        }
        
        /// <exclude />
        public override bool CanProceed()
        {
            // Proceeding is blocked while a job runs and while validation errors exist.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        /// <exclude />
        public override Instruction Instruction
        {
            get
            {
                // Missing tool files take precedence over every other state, including a running
                // test.
                if (!_activity.HasAllToolFiles)
                {
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "",
                        InstructionCharacter.Exclamation);
                }
                if (_activity.TestIsRunning)
                {
                    // While a job runs, the instruction depends on NeedsDeviceGuiAttention, which
                    // each job start sets to true.
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndAdjustInstruction, " ");
                    }

                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult +
                                           "\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.ReadyToFinish:

                        // With more than one module and no job started yet, the user is asked to
                        // select first; with a single module only the adjustment buttons are
                        // named.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(
                                NineFocusText.ClickTheWithSelectionButton,
                                 Text.ClickFinishInstruction);
                        return new Instruction(
                            NineFocusText.ClickTheAdjustmentButtons,
                            Text.ClickFinishInstruction);
                }

                // Any other activity state has no instruction and throws.
                throw new ArgumentOutOfRangeException();
            }
        }

        private void Link()
        {
            // Opens the document registered under this key; HasLink checks availability under the
            // same key.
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
                // Returns only after the executor method completes, because the activity awaits
                // DoNineFocusAdjustment.
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                // After the first job the module can no longer be chosen, so the instruction stops
                // asking for a selection.
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception ex)
            {
                // Failures here are only traced; the checklist result is left to the activity.
                System.Diagnostics.Trace.TraceError("Adjustment job {0} failed: {1}", test, ex);
            }
        }

        /// <exclude />
        public bool HasLink
        {
            get { return _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber"); }
        }
    }
}
