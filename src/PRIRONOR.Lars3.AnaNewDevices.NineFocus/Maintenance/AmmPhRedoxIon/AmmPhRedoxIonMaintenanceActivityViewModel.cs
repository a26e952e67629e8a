/*
 * View model that drives one checklist step over an AmmPhRedoxIonMaintenanceActivity and reads its
 * module and tool lists, running state and selections live from that activity. Four run commands,
 * for millivolt, NTC 30k, Pt1000 and stirrer maintenance, call StartMaintenanceJob with their
 * NineFocusTest and share CanDo, so all are blocked while any test runs. Each activity
 * PropertyChanged makes the commands re-check whether they can run and re-raises the instruction
 * and all four selection indices. A successful start locks module selection, which changes the
 * instruction wording. Proceeding requires all mandatory tests done, no test running and no
 * errors.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Style;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmPhRedoxIon
{
    [UsedImplicitly]
    [LocalizationPrefix.DoNotUseInToolFilesAttribute("pH AMM")]
    public class AmmPhRedoxIonMaintenanceActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Source of all test state; the properties below forward to it.
        /// </summary>
        private readonly AmmPhRedoxIonMaintenanceActivity _activity;
        /// <summary>
        /// HasLink checks and Link opens the document under the same key.
        /// </summary>
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }


        /// <summary>
        /// Read only while a test runs, to choose between the check-the-device and waiting
        /// instructions.
        /// </summary>
        bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        /// <summary>
        /// Enablement is re-checked only when ActivityOnPropertyChanged or StartMaintenanceJob
        /// raises CanExecuteChanged.
        /// </summary>
        public DelegateCommand RunPhMvAdjustmentAsyncCommand { get; }
        public DelegateCommand RunAmmPhRedoxIonNtc30KΩAsyncCommand { get; }
        public DelegateCommand RunPt1000AdjustmentAsyncCommand { get; }
        public DelegateCommand RunStirrerTestAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;

        /// <summary>
        /// Kept in the base property store, registered in the constructor against the activity's
        /// same-named property, and re-raised on every activity change.
        /// </summary>
        public int SelectedModuleIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }
        public int SelectedVoltMeterToolSnrIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedToolSnrNtc30kIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedToolSnrPt1000Index
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;
        public bool TestIsRunning => _activity.TestIsRunning;
        /// <summary>
        /// True until the first successful StartMaintenanceJob; nothing in this class sets it back.
        /// </summary>
        public bool IsSelectable { get; set; } = true;


        public AmmPhRedoxIonMaintenanceActivityViewModel(AmmPhRedoxIonMaintenanceActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            RunPhMvAdjustmentAsyncCommand =
                new DelegateCommand(async () => await StartMaintenanceJob(NineFocusTest.AmmPhRedoxIonMvMaintenance), CanDo);
            RunAmmPhRedoxIonNtc30KΩAsyncCommand =
                new DelegateCommand(async () => await StartMaintenanceJob(NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance), CanDo);
            RunPt1000AdjustmentAsyncCommand =
                new DelegateCommand(async () => await StartMaintenanceJob(NineFocusTest.AmmPhRedoxIonPhPt1000Maintenance), CanDo);
            RunStirrerTestAsyncCommand =
                new DelegateCommand(async () => await StartMaintenanceJob(NineFocusTest.StirrerTest), CanDo);

            // nameof(activity.X) yields just "X", matching the names of this class's index
            // properties.
            RegisterProperty<int>(activity, nameof(activity.SelectedModuleIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedToolSnrNtc30kIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedToolSnrPt1000Index));

            LinkCommand = new DelegateCommand(Link);

            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Handles every activity property change without filtering by name, refreshing all run
        /// commands, Proceed, the instruction and all four selection indices.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunPhMvAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunAmmPhRedoxIonNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000AdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));

            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
        }

        /// <summary>
        /// Example: all mandatory tests done and nothing running but HasErrors true still gives
        /// false.
        /// </summary>
        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        [LocalizationPrefix.DoNotUseInToolFiles]
        public override Instruction Instruction
        {
            get
            {
                // A running test overrides the checklist state when picking the text.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }
                    // The message is followed by two CRLF line breaks.
                    return new Instruction($"{NineFocusText.TestIsRunningWaitingForTheResult}\r\n\r\n");
                }
                // States other than these three make the getter throw ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // Example: two modules before any test gives the selection wording; after
                        // a test starts, IsSelectable is false and the plain wording is shown.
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
            // Uses the same key that HasLink checks.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        /// <summary>
        /// Shared by all four run commands, so starting one blocks the others until the activity
        /// reports that the test is no longer running.
        /// </summary>
        private bool CanDo()
        {
            return !TestIsRunning;
        }
        /// <summary>
        /// Runs the activity's job first; the Proceed refresh and selection lock follow only if the
        /// job completes without throwing, and any exception is caught and not rethrown, so a
        /// failed start leaves selection open.
        /// </summary>
        private async Task StartMaintenanceJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartMaintenanceJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                // IsSelectable raises no notification itself, so bindings learn of the change only
                // here.
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
            }
        }

        public bool HasLink
        {
            get
            {
                return _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
            }
        }

        /// <summary>
        /// Always true in this class; derived view models may override it.
        /// </summary>
        public virtual bool ShowMandatoryTest
        {
            get
            {
                return true;
            }
        }
    }
}
