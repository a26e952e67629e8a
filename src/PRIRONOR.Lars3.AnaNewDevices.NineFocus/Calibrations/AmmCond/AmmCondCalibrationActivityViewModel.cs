/*
 * Binds a checklist calibration step to its view: it passes on the activity's module and tool-file
 * lists, keeps the selected indices and mode in the base property store, and offers three commands
 * that each start one calibration test on the activity. Whenever the activity raises
 * PropertyChanged or the error set changes, every command's availability and the Instruction text
 * are re-evaluated. Once a test has started, module selection is locked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.AmmCond
{
    public class AmmCondCalibrationActivityViewModel : ChecklistActivityViewModel
    {
        private readonly AmmCondCalibrationActivity _activity;
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Backs AsFondAsLeftMode only. SelectedAsFoundAsLeftMode is a separate value kept in the
        /// base property store.
        /// </summary>
        private NineFocusConstants.AsFoundAsLeftMode _asFoundAsLeftMode;

        public DelegateCommand LinkCommand { get; }
        /// <summary>
        /// Read live from the activity, and only consulted by Instruction while a test is running.
        /// </summary>
        bool NeedsDeviceGuiAttention
        {
            get { return _activity.NeedsDeviceGuiAttention; }
        }

        public DelegateCommand RunInclNtc30kAsyncCommand { get; }
        public DelegateCommand RunExternalNtc30kAsyncCommand { get; }
        public DelegateCommand RunConductivityTestAsyncCommand { get; }
        public DelegateCommand OpenResultFileAsyncCommand { get; }

        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList
        {
            get { return _activity.AsFoundAsLeftSelectionList; }
        }

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get { return GetProperty<NineFocusConstants.AsFoundAsLeftMode>(nameof(SelectedAsFoundAsLeftMode)); }
            // Raises PropertyChanged explicitly after SetProperty, so the view refreshes the
            // binding. The other selection setters below follow the same pattern.
            set
            {
                SetProperty(nameof(SelectedAsFoundAsLeftMode), value);
                RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
            }
        }

        public ObservableCollection<string> ModuleList
        {
            get { return _activity.ModuleList; }
        }

        public int SelectedModuleIndex
        {
            get { return GetProperty<int>(nameof(SelectedModuleIndex)); }
            set
            {
                SetProperty(nameof(SelectedModuleIndex), value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public int SelectedMeterToolSnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedMeterToolSnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedMeterToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedMeterTool2SnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedMeterTool2SnrIndex), value);
                RaisePropertyChanged(nameof(SelectedMeterTool2SnrIndex));
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get { return GetProperty<int>(nameof(SelectedIsfetToolSnrIndex)); }
            set
            {
                SetProperty(nameof(SelectedIsfetToolSnrIndex), value);
                RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            }
        }

        /// <summary>
        /// Unlike the Selected* properties, this value lives in a plain field and is not refreshed
        /// when the activity changes.
        /// </summary>
        public NineFocusConstants.AsFoundAsLeftMode AsFondAsLeftMode
        {
            get { return _asFoundAsLeftMode; }
            set
            {
                _asFoundAsLeftMode = value;
                RaisePropertyChanged(nameof(AsFondAsLeftMode));
            }
        }

        public List<string> MeterToolFilesSnrList
        {
            get { return _activity.MeterToolFilesSnrList; }
        }

        public List<string> IsfetToolFilesSnrList
        {
            get { return _activity.IsfetToolFilesSnrList; }
        }

        public bool TestIsRunning
        {
            get { return _activity.TestIsRunning; }
        }
        
        /// <summary>
        /// Starts true. Only StartJob changes it, setting it to false after a successful start,
        /// which removes the selection variant of the instruction.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public AmmCondCalibrationActivityViewModel(AmmCondCalibrationActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // All three run commands share CanDo, so they are enabled and disabled together. They
            // must exist before the handlers are subscribed, because both handlers call
            // RaiseCanExecuteChanged on them.
            RunConductivityTestAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmCondConductivityCalibration), CanDo);
            RunInclNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmCondInternalNtc30kCalibration), CanDo);
            RunExternalNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.AmmCondExternalNtc30kCalibration), CanDo);

            // Uses CanFileOpen, which also requires all mandatory tests to be done, so it stays
            // disabled until then.
            OpenResultFileAsyncCommand = new DelegateCommand(async () => await OpenResultFile(), CanFileOpen); 

            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedIsfetToolSnrIndex));
            RegisterProperty<NineFocusConstants.AsFoundAsLeftMode>(_activity, nameof(SelectedAsFoundAsLeftMode));
            LinkCommand = new DelegateCommand(Link);
            // Subscribed last, after every command it touches has been created.
            activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += AmmCondCalibrationActivityViewModel_ErrorsChanged;
        }

        private void AmmCondCalibrationActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunInclNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunConductivityTestAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        /// <summary>
        /// Reacts to any property name in the same way: it re-queries all commands and raises
        /// change notifications for the instruction and the bound selections.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunInclNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunExternalNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RunConductivityTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
            RaisePropertyChanged(nameof(AsFoundAsLeftSelectionList));
        }

        /// <summary>
        /// Uses the same three conditions as CanFileOpen, so Proceed and opening the result file
        /// become available together.
        /// </summary>
        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public bool CanFileOpen()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Checked in order: missing tool files, then a running test (device attention first), then
        /// the checklist state. Example: with three modules and IsSelectable true the selection
        /// instruction is shown, and after the first successful start the plain one is.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (!_activity.HasAllToolFiles)
                {
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Warning);
                }

                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndCalibrationInstruction, " ");
                    }
                    return new Instruction(NineFocusText.CalibrationRunningWaitingForTheResult + "\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheWithSelectionCalibrationButton, Text.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheCalibrationButtons, Text.ClickFinishInstruction);

                    default:
                        // Any state other than the three above throws, so this getter may only be
                        // read in those states.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        
        private void Link()
        {
            // Opens the document under the same fixed key that HasLink checks.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        /// <summary>
        /// Does not require mandatory tests to be done, so tests can be started before any have
        /// finished.
        /// </summary>
        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// After a successful start the module selection is locked by clearing IsSelectable. If
        /// StartJob throws, the exception is traced and the selection stays open.
        /// </summary>
        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartJob(test);
                // Re-queried after the awaited job, because CanProceed depends on the activity's
                // test state.
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Starting calibration job {0} failed: {1}", test, ex);
                return;
            }
        }

        private async Task OpenResultFile()
        {
            try
            {
                // Any exception is swallowed without a trace, unlike StartJob, which logs it.
                await _activity.OpenResultFile();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Evaluated on every read, so the answer follows the media manager's current state.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
