/*
 * Presents an SbDesPhRedoxCalibrationActivity to the UI as a checklist step. It passes through the
 * activity's module, tool and mode lists and keeps selection indices and mode in the base property
 * store, each registered against the activity property of the same name. Commands start either of
 * two calibration tests or open the result file. Whenever the activity raises PropertyChanged or
 * this view model's errors change, command availability and the Instruction are re-evaluated.
 * After the first test starts successfully, IsSelectable is switched off, which changes the
 * instruction text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using static global::PRIRONOR.Lars3.AnaNewDevices.NineFocus.NineFocusConstants;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.SbDesPhRedox
{
    public class SbDesPhRedoxCalibrationActivityViewModel : ChecklistActivityViewModel
    {
        private readonly SbDesPhRedoxCalibrationActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }


        /// <summary>
        /// Read only by Instruction while a test runs, to choose between the check prompt and the
        /// plain waiting message.
        /// </summary>
        private bool NeedsDeviceGuiAttention
        {
            get { return _activity.NeedsDeviceGuiAttention; }
        }

        public DelegateCommand RunSbDesPhRedoxMvCalibrationAsyncCommand { get; }
        public DelegateCommand RunSbDesPhRedoxNtc30KΩCalibrationAsyncCommand { get; }
        public DelegateCommand OpenResultFileAsyncCommand { get; }

        /// <summary>
        /// The value lives in the base class's property store, and SetProperty is followed by an
        /// explicit RaisePropertyChanged for bindings.
        /// </summary>
        public AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get { return GetProperty<AsFoundAsLeftMode>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public IList<AsFoundAsLeftMode> AsFoundAsLeftSelectionList
        {
            get { return _activity.AsFoundAsLeftSelectionList; }
        }


        public ObservableCollection<string> ModuleList
        {
            get { return _activity.ModuleList; }
        }

        public List<string> ToolFilesMeterSnrList
        {
            get { return _activity.ToolFilesMeterSnrList; }
        }

        /// <summary>
        /// Like the other selection indices, this is backed by GetProperty/SetProperty and
        /// registered against the activity's property of the same name in the constructor.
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

        public List<string> VoltMeterToolFilesSnrList
        {
            get { return _activity.VoltMeterToolFilesSnrList; }
        }

        /// <summary>
        /// Starts true and is set false only after StartAdjustmentJob completes without throwing;
        /// it then stays false for the life of this view model.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        /// <summary>
        /// Read live from the activity on every access, so it gates both start commands, Proceed
        /// and file opening without any cached copy.
        /// </summary>
        public bool TestIsRunning => _activity.TestIsRunning;

        public SbDesPhRedoxCalibrationActivityViewModel(SbDesPhRedoxCalibrationActivity activity,
            IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Each start command awaits StartAdjustmentJob with its own test; CanDo disables both
            // while any test is running.
            RunSbDesPhRedoxMvCalibrationAsyncCommand =
                new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxPhMvCalibration),
                    CanDo);
            RunSbDesPhRedoxNtc30KΩCalibrationAsyncCommand =
                new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.SbDesPhRedoxNtc30kCalibration),
                    CanDo);
            OpenResultFileAsyncCommand = new DelegateCommand(async () => await OpenResultFile(), CanFileOpen);

            // These registrations pair the view model's selection properties with the activity's
            // properties of the same names, so GetProperty and SetProperty above operate on
            // registered entries.
            RegisterProperty<int>(_activity, nameof(_activity.SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(_activity.SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(_activity.SelectedToolSnrNtc30kIndex));
            RegisterProperty<AsFoundAsLeftMode>(_activity, nameof(_activity.SelectedAsFoundAsLeftMode));

            LinkCommand = new DelegateCommand(Link);

            // Both subscriptions feed one refresh path, so a change on either side updates command
            // states and the Instruction.
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += SbDesCondCalibrationActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// The property name in e is not checked: any activity change refreshes every command and
        /// re-raises Instruction and all four selection properties.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunSbDesPhRedoxMvCalibrationAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩCalibrationAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
        }

        /// <summary>
        /// Handles this view model's validation errors and refreshes commands, because CanProceed
        /// and CanFileOpen both depend on HasErrors.
        /// </summary>
        private void SbDesCondCalibrationActivityViewModel_ErrorsChanged(object sender,
            DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxMvCalibrationAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesPhRedoxNtc30KΩCalibrationAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        /// <summary>
        /// Proceeding needs all mandatory tests done, no test running and no validation errors;
        /// CanFileOpen uses the same three conditions.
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
        /// Conditions are checked in priority order: a missing tool file warning first, then the
        /// messages for a running test, then the text chosen by state.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (!_activity.HasAllToolFiles)
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "",
                        InstructionCharacter.Warning);

                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                        return new Instruction(NineFocusText.CheckAndCalibrationInstruction, " ");
                    return new Instruction(
                        NineFocusText.CalibrationRunningWaitingForTheResult + "\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // Example: with two modules listed and no test started yet, the user is
                        // asked to select and then calibrate. After a start, IsSelectable is false
                        // and the plain button text appears.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(
                                NineFocusText.ClickTheWithSelectionCalibrationButton,
                                Text.ClickFinishInstruction);
                        return new Instruction(
                            NineFocusText.ClickTheCalibrationButtons,
                            Text.ClickFinishInstruction);
                    // Any state other than the three above throws when the Instruction is read.
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // HasLink checks the same fixed key, so the two must stay identical.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return (!TestIsRunning);
        }

        /// <summary>
        /// Any exception from the activity is caught and dropped, so a failed open ends the command
        /// without any message.
        /// </summary>
        private async Task OpenResultFile()
        {
            try
            {
                await _activity.OpenResultFile();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The Proceed refresh and the selection lock run only after the activity's job completes.
        /// If it throws, selection stays enabled and nothing is reported.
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
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Queries the media manager on each read, so its value is not cached.
        /// </summary>
        public bool HasLink
        {
            get { return _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber"); }
        }
    }
}
