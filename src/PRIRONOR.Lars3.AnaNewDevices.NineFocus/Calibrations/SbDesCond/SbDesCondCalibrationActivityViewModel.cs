/*
 * Drives a checklist step that runs two calibration jobs, conductivity and NTC30k, and can open
 * the result file afterwards. Selection indices are registered against the activity's properties
 * in the constructor. Every activity property change or validation-error change re-evaluates all
 * three job and file commands plus Proceed, and refreshes the Instruction text. After the first
 * job completes without throwing, module selection is locked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using BalanceText = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.SbDesCond
{
    public class SbDesCondCalibrationActivityViewModel : ChecklistActivityViewModel
    {
        public DelegateCommand LinkCommand { get; }

        private readonly SbDesCondCalibrationActivity _activity;
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Read only inside Instruction, and only while a test is running.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunSbDesCalibrationCondAsyncCommand { get; }
        public DelegateCommand RunSbDesCalibrationNtc30kAsyncCommand { get; }
        public DelegateCommand OpenResultFileAsyncCommand { get; }

        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList => _activity.AsFoundAsLeftSelectionList;
        public ObservableCollection<string> ModuleList => _activity.ModuleList;
        /// <summary>
        /// Plain auto-property with no notification of its own, so StartJob raises the change by
        /// hand. It is never set back to true here, so once a job succeeds the selection stays
        /// locked.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public int SelectedModuleIndex
        {
            get { return GetProperty<int>(); }
            set
            {
                // SetProperty stores the value and RaisePropertyChanged then announces it, so
                // bindings refresh. The same pattern repeats in the selection properties below.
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

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get { return GetProperty<NineFocusConstants.AsFoundAsLeftMode>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public List<string> MeterToolFilesSnrList => _activity.MeterToolFilesSnrList;
        public List<string> IsfetToolFilesSnrList => _activity.IsfetToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        public SbDesCondCalibrationActivityViewModel(SbDesCondCalibrationActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // The async lambda makes Execute return before the job finishes. StartJob catches its
            // own exceptions, so a failing job never escapes the command.
            RunSbDesCalibrationCondAsyncCommand = new DelegateCommand(async () => {await StartJob(NineFocusTest.SbDesCondConductivityCalibration); }, CanDo);
            RunSbDesCalibrationNtc30kAsyncCommand = new DelegateCommand(async () => {await StartJob(NineFocusTest.SbDesCondNtc30kCalibration); }, CanDo);
            // Gated by CanFileOpen, which uses the same three conditions as CanProceed.
            OpenResultFileAsyncCommand = new DelegateCommand(async () => {await OpenResultFile(); }, CanFileOpen);

            // Names come from the activity via nameof and match the view model's own property
            // names above.
            RegisterProperty<int>(_activity, nameof(activity.SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(activity.SelectedMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(activity.SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(_activity, nameof(activity.SelectedIsfetToolSnrIndex));
            RegisterProperty<NineFocusConstants.AsFoundAsLeftMode>(_activity, nameof(activity.SelectedAsFoundAsLeftMode));

            // Media
            LinkCommand = new DelegateCommand(Link);

            // The command predicates read activity state such as TestIsRunning and
            // AreAllMandatoryTestsDone. That state has no notification here, so any activity
            // change has to re-query every command.
            _activity.PropertyChanged += ActivityOnPropertyChanged;

            // HasErrors appears in every predicate, so a change in validation errors must re-query
            // the commands too.
            ErrorsChanged += SbDesCondCalibrationActivityViewModel_ErrorsChanged;
        }

        private void ActivityOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RunSbDesCalibrationCondAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesCalibrationNtc30kAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
            RaisePropertyChanged(nameof(AsFoundAsLeftSelectionList));
        }

        private void SbDesCondCalibrationActivityViewModel_ErrorsChanged(object sender, System.ComponentModel.DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesCalibrationCondAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesCalibrationNtc30kAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        /// <summary>
        /// Proceed needs three things together: every mandatory test done, no test running, and no
        /// validation errors.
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
        /// Checks run in priority order: missing tool files, then a running test, then the activity
        /// state. Example: with two modules and nothing run yet, the selection prompt shows. After
        /// one job succeeds, IsSelectable is false and the plain calibration-buttons prompt shows
        /// instead.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (!_activity.HasAllToolFiles)
                {
                    // Shown as an error before anything else, even while a test runs.
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Error);
                }
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndCalibrationInstruction, " ");
                    }
                    // Appends two CRLF pairs after the waiting text.
                    return new Instruction($"{NineFocusText.CalibrationRunningWaitingForTheResult}\r\n\r\n");
                }
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // A selection prompt only makes sense when there is more than one module
                        // to choose from.
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheWithSelectionCalibrationButton, BalanceText.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheCalibrationButtons, BalanceText.ClickFinishInstruction);                    
                    // Any state besides the three listed throws, so a new ChecklistActivityState
                    // value reaching here breaks the getter.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // HasLink checks the same key string, so the two must stay identical.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");

        /// <summary>
        /// Used by both run commands. Unlike CanProceed, it does not need the mandatory tests to be
        /// done.
        /// </summary>
        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                // Proceed is re-queried and selection locked only after the job's task completes.
                // If it throws, the catch skips both steps and IsSelectable stays true.
                await _activity.StartJob(test);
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
        /// Any exception from opening the file is dropped without feedback to the user.
        /// </summary>
        private async Task OpenResultFile()
        {
            try
            {
                await _activity.OpenResultFile();
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
