/*
 * Connects a checklist calibration activity to the UI. It passes the activity's module and tool
 * lists and its test state through as properties, and offers three commands that start a
 * calibration test, one that opens the result file, and one that opens a document link. The
 * selection indexes and the As-Found/As-Left mode are stored with GetProperty/SetProperty and
 * registered against the activity in the constructor. Every PropertyChanged from the activity and
 * every ErrorsChanged re-checks each command's CanExecute and refreshes Instruction, so the
 * enabled buttons and the prompt follow the activity's state.
 */
using MahApps.Metro.Controls;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Calibrations.AmmPhRedoxIon
{
    public class AmmPhRedoxIonCalibrationActivityViewModel : ChecklistActivityViewModel
    {
        /// <summary>
        /// Source of the lists, TestIsRunning, the mandatory-test check and the test execution; the
        /// constructor subscribes to its PropertyChanged.
        /// </summary>
        private readonly AmmPhRedoxIonCalibrationActivity _activity;
        private readonly IMediaManager _mediaManager;
        #region Fields

        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Read only while a test is running, to choose between two running-state instructions.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunPhMvCalibrationAsyncCommand { get; }

        public DelegateCommand RunAmmPhRedoxIonNtc30KΩAsyncCommand { get; }

        public DelegateCommand RunPt1000CalibrationAsyncCommand { get; }

        public DelegateCommand OpenResultFileAsyncCommand { get; }
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        public List<string> ToolFilesMeterSnrList => _activity.ToolFilesMeterSnrList;

        public IList<NineFocusConstants.AsFoundAsLeftMode> AsFoundAsLeftSelectionList => _activity.AsFoundAsLeftSelectionList;

        /// <summary>
        /// Each selection property sets a value in the base class's property store and then raises
        /// PropertyChanged for its own name.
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

        public NineFocusConstants.AsFoundAsLeftMode SelectedAsFoundAsLeftMode
        {
            get => GetProperty<NineFocusConstants.AsFoundAsLeftMode>(nameof(SelectedAsFoundAsLeftMode));
            set
            {
                SetProperty(nameof(SelectedAsFoundAsLeftMode), value);
                RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
            }
        }

        public List<string> VoltMeterToolFilesSnrList => _activity.VoltMeterToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        /// <summary>
        /// Starts true and is set to false only after StartAdjustmentJob completes without an
        /// exception; nothing here sets it back to true.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        #endregion Fields

        public AmmPhRedoxIonCalibrationActivityViewModel(AmmPhRedoxIonCalibrationActivity activity,
                                                         IMediaManager mediaManager)
                                                         : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // All three run commands share CanDo, so all are disabled together while any test runs
            // or validation errors exist.
            RunPhMvCalibrationAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.AmmPhRedoxIonPhMvCalibration), CanDo);

            RunAmmPhRedoxIonNtc30KΩAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.AmmPhRedoxIonNtc30kCalibration), CanDo);

            // Guarded by CanFileOpen, which uses the same conditions as CanProceed.
            OpenResultFileAsyncCommand = new DelegateCommand(async () => await OpenResultFile(), CanFileOpen);

            RunPt1000CalibrationAsyncCommand = new DelegateCommand(async () => await StartAdjustmentJob(NineFocusTest.AmmPhRedoxIonPt1000Calibration), CanDo);

            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedVoltMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrNtc30kIndex));
            RegisterProperty<int>(_activity, nameof(SelectedToolSnrPt1000Index));
            RegisterProperty<NineFocusConstants.AsFoundAsLeftMode>(_activity, nameof(SelectedAsFoundAsLeftMode));

            LinkCommand = new DelegateCommand(Link);

            // TestIsRunning and the other pass-through properties raise no notifications of their
            // own, so this subscription is what re-enables the commands when the activity's state
            // changes.
            _activity.PropertyChanged += ActivityOnPropertyChanged;

            ErrorsChanged += AmmPhRedoxIonCalibrationActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Treats every property name the same way: all command guards are re-checked and
        /// Instruction and the selection properties are refreshed.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunPhMvCalibrationAsyncCommand.RaiseCanExecuteChanged();
            RunAmmPhRedoxIonNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000CalibrationAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedVoltMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrNtc30kIndex));
            RaisePropertyChanged(nameof(SelectedToolSnrPt1000Index));
            RaisePropertyChanged(nameof(SelectedAsFoundAsLeftMode));
        }

        /// <summary>
        /// HasErrors is read by CanDo, CanProceed and CanFileOpen, so any change to the errors must
        /// re-check every command.
        /// </summary>
        private void AmmPhRedoxIonCalibrationActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunPhMvCalibrationAsyncCommand.RaiseCanExecuteChanged();
            RunAmmPhRedoxIonNtc30KΩAsyncCommand.RaiseCanExecuteChanged();
            RunPt1000CalibrationAsyncCommand.RaiseCanExecuteChanged();
            OpenResultFileAsyncCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(Instruction));
        }

        /// <summary>
        /// Proceed needs every mandatory test done, no test running and no validation errors.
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
        /// Checks are applied in order: missing tool files win over everything, then a running
        /// test, then the checklist state. Example: tool files present, no test running, state
        /// Started, three modules, IsSelectable true gives the selection-button prompt; after a
        /// successful test start IsSelectable is false, so the calibration-buttons prompt is shown
        /// instead.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (!_activity.HasAllToolFiles)
                {
                    return new Instruction(NineFocusText.ServiceToolFileMissingInstruction, "", InstructionCharacter.Error);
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
                        // With a single module there is nothing to choose, so the selection prompt
                        // is skipped.
                        if (ModuleList.Count > 1 && IsSelectable)
                        {
                            return new Instruction(NineFocusText.ClickTheWithSelectionButton, Text.ClickFinishInstruction);
                        }
                        return new Instruction(NineFocusText.ClickTheCalibrationButtons, Text.ClickFinishInstruction);

                    // Any other checklist state throws ArgumentOutOfRangeException.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            // Uses the same key that HasLink checks, so the link is usable only when HasLink
            // reports the document as available.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Exceptions are caught and discarded, so nothing escapes the async lambda that the
        /// command runs.
        /// </summary>
        private async Task OpenResultFile()
        {
            try
            {
                await _activity.OpenResultFile();
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Runs the test chosen by the calling command. If the activity throws, the exception is
        /// discarded and the steps after the await are skipped, so IsSelectable stays true and
        /// module selection is still offered.
        /// </summary>
        private async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartAdjustmentJob(test);
                // Proceed is re-checked once the job finishes, because the mandatory tests may now
                // be complete.
                ProceedCommand.RaiseCanExecuteChanged();

                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Evaluated on every read; no change notification is raised for it.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
