/*
 * View model for a checklist maintenance step where the user picks a module and tool serial
 * numbers and runs one of two adjustment tests. The three selection indices are registered with
 * the activity through the base class. Every PropertyChanged event from the activity re-evaluates
 * the commands and re-notifies the instruction and index bindings. Running an adjustment awaits
 * the activity and then locks the module selection. Proceeding requires all mandatory tests done,
 * no test running and no errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.SbDesPhRedox
{
    public class SbDesPhRedoxMaintenanceActivityViewModel : ChecklistActivityViewModel
    {
        private readonly SbDesPhRedoxMaintenanceActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Only consulted while a test is running, to choose between the two running-state
        /// instructions.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunSbDesPhRedoxMvAdjustmentAsyncCommand { get; }

        public DelegateCommand RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;

        public int SelectedModuleIndex
        {
            // The value lives in the base property store under the name registered in the
            // constructor. Change notification is raised explicitly after storing.
            get { return GetProperty<int>("SelectedModuleIndex"); }
            set
            {
                SetProperty("SelectedModuleIndex", value);
                RaisePropertyChanged("SelectedModuleIndex");
            }
        }

        public int SelectedVoltMeterToolSnrIndex
        {
            get { return GetProperty<int>("SelectedVoltMeterToolSnrIndex"); }
            set
            {
                SetProperty("SelectedVoltMeterToolSnrIndex", value);
                RaisePropertyChanged("SelectedVoltMeterToolSnrIndex");
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get { return GetProperty<int>("SelectedToolSnrNtc30kIndex"); }
            set
            {
                SetProperty("SelectedToolSnrNtc30kIndex", value);
                RaisePropertyChanged("SelectedToolSnrNtc30kIndex");
            }
        }

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        /// <summary>
        /// Starts true and becomes false after the first adjustment that completes without an
        /// exception. Nothing in this class sets it back to true.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public SbDesPhRedoxMaintenanceActivityViewModel(SbDesPhRedoxMaintenanceActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Both commands share CanDo, so both are disabled while any test runs. Their
            // availability is re-checked whenever the activity raises PropertyChanged.
            RunSbDesPhRedoxMvAdjustmentAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxMvMaintenance), CanDo);
            RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxNtc30kMaintenance), CanDo);

            RegisterProperty<int>(_activity, "SelectedModuleIndex");
            RegisterProperty<int>(_activity, "SelectedVoltMeterToolSnrIndex");
            RegisterProperty<int>(_activity, "SelectedToolSnrNtc30kIndex");

            LinkCommand = new DelegateCommand(Link);

            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Reacts to every property name alike, so an index or running-state change made inside the
        /// activity also reaches the bound view.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RunSbDesPhRedoxMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged("Instruction");
            RaisePropertyChanged("SelectedModuleIndex");
            RaisePropertyChanged("SelectedVoltMeterToolSnrIndex");
            RaisePropertyChanged("SelectedToolSnrNtc30kIndex");
        }

        public override bool CanProceed()
        {
            // For example, with all mandatory tests done but one still running, this returns false
            // until the activity reports the test finished.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public override Instruction Instruction
        {
            get
            {
                // A running test takes precedence over the checklist state, so the running
                // instructions appear whatever State holds.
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
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.Finished:
                    case ChecklistActivityState.ReadyToFinish:
                        // With two modules and IsSelectable still true, the selection hint is
                        // shown. With one module, or after a completed adjustment, the plain
                        // test-button hint is shown.
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);

                    default:
                        // Any other state makes the getter throw when no test is running.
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

        private async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                // If the activity throws, the catch below discards the exception. IsSelectable
                // then stays true and ProceedCommand is not refreshed here.
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Uses the same document key that Link opens, so the link is shown only when that document
        /// can be opened.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
