/*
 * Binds SbCondTestsActivity to the UI. The four selection indices are registered against the
 * activity, while the module list, tool lists and running flag are read straight from it. Two
 * commands start the conductivity and Ntc30k tests. These commands, Proceed and Instruction are
 * re-evaluated whenever the activity raises a property change or the validation errors change.
 * Instruction gives priority to a missing-tool-file warning, then to a running test, and then to
 * the activity state.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.SbCond
{
    public class SbCondTestsActivityViewModel : ChecklistActivityViewModel

    {
        #region Members

        private readonly SbCondTestsActivity _activity;
        private readonly IMediaManager _mediaManager;

        #endregion

        public DelegateCommand LinkCommand { get; }
        /// <summary>
        /// The activity only ever sets this to true, once either test starts.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        public DelegateCommand RunSbDesCondAsyncCommand { get; }
        public DelegateCommand RunSbDesNtc30kAsyncCommand { get; }
        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        /// <summary>
        /// Backed by the property registered under the same name in the constructor.
        /// </summary>
        public int SelectedModuleIndex
        {
            get => GetProperty<int>(nameof(SelectedModuleIndex));
            set
            {
                SetProperty(nameof(SelectedModuleIndex), value);
                RaisePropertyChanged();
            }
        }

        public int SelectedMeterToolSnrIndex
        {
            get => GetProperty<int>(nameof(SelectedMeterToolSnrIndex));
            set
            {
                SetProperty(nameof(SelectedMeterToolSnrIndex), value);
                RaisePropertyChanged();
            }
        }

        public int SelectedMeterTool2SnrIndex
        {
            get => GetProperty<int>(nameof(SelectedMeterTool2SnrIndex));
            set
            {
                SetProperty(nameof(SelectedMeterTool2SnrIndex), value);
                RaisePropertyChanged();
            }
        }

        public int SelectedIsfetToolSnrIndex
        {
            get => GetProperty<int>(nameof(SelectedIsfetToolSnrIndex));
            set
            {
                SetProperty(nameof(SelectedIsfetToolSnrIndex), value);
                RaisePropertyChanged();
            }
        }

        public System.Collections.Generic.List<string> MeterToolFilesSnrList => _activity.MeterToolFilesSnrList;

        public System.Collections.Generic.List<string> IsfetToolFilesSnrList => _activity.IsfetToolFilesSnrList;

        public bool TestIsRunning => _activity.TestIsRunning;

        #region IsSelectable

        /// <summary>
        /// Turns false after the first test start returns, which drops the selection hint from
        /// Instruction; nothing here sets it back to true.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        #endregion

        #region Initializing

        public SbCondTestsActivityViewModel(SbCondTestsActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;
            // ReSharper disable once AsyncVoidLambda
            RunSbDesCondAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.SbDesConductivityFunctionTest), CanDo);
            // ReSharper disable once AsyncVoidLambda
            RunSbDesNtc30kAsyncCommand = new DelegateCommand(async () => await StartJob(NineFocusTest.SbDesCondNtc30kFunctionTest), CanDo);
            // Registration ties each index to the activity property of the same name.
            RegisterProperty<int>(_activity, nameof(SelectedModuleIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterToolSnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedMeterTool2SnrIndex));
            RegisterProperty<int>(_activity, nameof(SelectedIsfetToolSnrIndex));
            LinkCommand = new DelegateCommand(Link);
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += SbCondTestsActivityViewModel_ErrorsChanged;
        }

        /// <summary>
        /// Validation errors feed into CanDo and CanProceed, so the commands must re-query them.
        /// </summary>
        private void SbCondTestsActivityViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesCondAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesNtc30kAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Any activity change, including TestIsRunning, re-evaluates the commands and refreshes
        /// the Instruction and the index bindings.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunSbDesCondAsyncCommand.RaiseCanExecuteChanged();
            RunSbDesNtc30kAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));
            RaisePropertyChanged(nameof(SelectedMeterToolSnrIndex));
            RaisePropertyChanged(nameof(SelectedIsfetToolSnrIndex));
        }

        #endregion

        /// <summary>
        /// Proceed is blocked while a test runs or validation errors exist.
        /// </summary>
        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        #region Instruction

        /// <summary>
        /// A missing tool file outranks everything, and a running test outranks the state texts.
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
                    return NeedsDeviceGuiAttention
                        ? new Instruction(NineFocusText.CheckAndTestInstruction, " ")
                        : new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }
                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        // The selection hint appears only when more than one module is listed and
                        // no test has started yet.
                        return ModuleList.Count > 1 && IsSelectable
                            ? new Instruction(NineFocusText.ClickTheTestWithSelectionButton, Text.ClickFinishInstruction)
                            : new Instruction(NineFocusText.ClickTheTestButtons, Text.ClickFinishInstruction);
                    default:
                        // Any other activity state throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Opens the document stored under the key that HasLink checks.
        /// </summary>
        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        /// <summary>
        /// Shared by both test commands.
        /// </summary>
        private bool CanDo()
        {
            return !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// Awaits the whole run, including the executor call, before locking the selection.
        /// Exceptions are swallowed, but the activity already catches its own.
        /// </summary>
        private async Task StartJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch(Exception)
            {
            }
        }

        #endregion


        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
