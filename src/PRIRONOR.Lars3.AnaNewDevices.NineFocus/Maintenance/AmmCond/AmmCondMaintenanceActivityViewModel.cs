/*
 * View model that drives one checklist step over an AmmCondMaintenanceActivity and reads every
 * test and list value live from that activity. Four run commands each start one NineFocusTest
 * through StartJob and share CanDo, so all of them are blocked while any test runs. Every
 * PropertyChanged from the activity makes the commands re-check whether they can run and re-raises
 * the instruction, selection and label bindings. After the first test starts successfully, module
 * selection is locked and the instruction text changes. Proceeding requires all mandatory tests to
 * be done, no test running and no errors.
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

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.AmmCond
{
    [UsedImplicitly]
    [LocalizationPrefix.DoNotUseInToolFilesAttribute("COND AMM")]
    public class AmmCondMaintenanceActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Source of all test state; properties below forward to it instead of caching values.
        /// </summary>
        private readonly AmmCondMaintenanceActivity _activity;
        /// <summary>
        /// Backs the document link: HasLink checks availability and Link opens the same key.
        /// </summary>
        private readonly IMediaManager _mediaManager;
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public DelegateCommand LinkCommand { get; }


        /// <summary>
        /// Only consulted while a test runs; when true the instruction asks the user to check the
        /// device instead of waiting.
        /// </summary>
        bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;


        /// <summary>
        /// Each run command passes its own NineFocusTest to StartJob; whether it can run is
        /// re-checked only when ActivityOnPropertyChanged or StartJob raises CanExecuteChanged.
        /// </summary>
        public DelegateCommand RunInclNtc30kAsyncCommand { get; }
        public DelegateCommand RunExternalNtc30kAsyncCommand { get; }

        public DelegateCommand RunConductivityTestAsyncCommand { get; }

        public DelegateCommand RunStirrerTestAsyncCommand { get; }

        /// <summary>
        /// Stored through the base property store and registered in the constructor against the
        /// activity's property of the same name; the setter raises PropertyChanged for this name.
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
        public int SelectedMeterToolSnrIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public List<string> MeterToolFilesSnrList => _activity.MeterToolFilesSnrList;
        public List<string> IsfetToolFilesSnrList => _activity.IsfetToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        /// <summary>
        /// Starts true and is only ever set to false, after a successful StartJob; it decides
        /// whether the instruction mentions selection.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public AmmCondMaintenanceActivityViewModel(AmmCondMaintenanceActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            RunConductivityTestAsyncCommand =
                new DelegateCommand(async () => await StartJob(NineFocusTest.ConductivityMaintenance), CanDo);
            RunInclNtc30kAsyncCommand =
                new DelegateCommand(async () => await StartJob(NineFocusTest.InternalNtc30kMaintenance), CanDo);
            RunExternalNtc30kAsyncCommand =
                new DelegateCommand(async () => await StartJob(NineFocusTest.ExternalNtc30kMaintenance), CanDo);
            RunStirrerTestAsyncCommand =
                new DelegateCommand(async () => await StartJob(NineFocusTest.StirrerTest), CanDo);

            // nameof(activity.X) evaluates to just "X", so each registration uses the same name as
            // this class's matching property.
            RegisterProperty<int>(activity, nameof(activity.SelectedModuleIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedMeterToolSnrIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(activity, nameof(activity.SelectedIsfetToolSnrIndex));


            LinkCommand = new DelegateCommand(Link);

            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Reacts to every activity property change without checking e.PropertyName, so any change
        /// refreshes all run commands, Proceed, the instruction and the bound indices.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunInclNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunConductivityTestAsyncCommand.RaiseCanExecuteChanged();
            RunStirrerTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));

            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            RaisePropertyChanged(nameof(ProceedLabel));

        }

        /// <summary>
        /// Example: mandatory tests done but a test still running gives false, so Proceed stays
        /// disabled until the activity reports the test finished.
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
                // A running test takes precedence over the checklist state.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }
                    // The message is followed by two CRLF line breaks.
                    return new Instruction($"{NineFocusText.TestIsRunningWaitingForTheResult}\r\n\r\n");
                }
                // Only these three states are handled; any other state makes the getter throw
                // ArgumentOutOfRangeException.
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // Example: three modules with no test started yet gives the selection
                        // wording; one module, or any started test, gives the plain wording.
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
        /// <summary>
        /// Waits for the activity to start the test; Proceed is refreshed and selection locked only
        /// if that completes without throwing, and any exception is caught and not rethrown.
        /// </summary>
        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                // IsSelectable is a plain auto-property, so this explicit raise is what tells
                // bindings it changed.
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
        /// Returns true here; derived view models can override it.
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
