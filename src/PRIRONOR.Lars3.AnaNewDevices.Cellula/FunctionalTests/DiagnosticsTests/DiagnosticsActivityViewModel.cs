/*
 * Binds the diagnostics checklist to the view. Six commands each start one test by index 1 to 6 on
 * the activity and are disabled while any test runs. Every activity property change re-queries all
 * test commands, the proceed command and the Instruction text, so the buttons follow TestIsRunning
 * and the checklist state. A link command opens a document looked up by a fixed key, and HasLink
 * reports whether that document is available.
 */
using System;
using System.ComponentModel;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests
{
    public class DiagnosticsActivityViewModel : ChecklistActivityViewModel
    {
        private readonly DiagnosticsActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }

        /// <summary>
        /// Read live from the activity, so it holds the value set by the last started test.
        /// </summary>
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunBatteryStateCheckAsyncCommand { get; }
        public DelegateCommand RunFanCheckAsyncCommand { get; }
        public DelegateCommand RunMemoryAailabilityCheckAsyncCommand { get; }
        public DelegateCommand RunMicroscopeSensorCheckAsyncCommand { get; }
        public DelegateCommand LightSourceCheckAsyncCommand { get; }
        public DelegateCommand StatusLightTestAsyncCommand { get; }

        public bool TestIsRunning => _activity.TestIsRunning;

        public DiagnosticsActivityViewModel
        (DiagnosticsActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Indexes must match the switch in the activity's StartDiagnosticsJob: 1 battery, 2
            // fan, 3 memory, 4 microscope sensor, 5 light source, 6 status light.
            RunBatteryStateCheckAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(1); }, CanDo);
            RunFanCheckAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(2); }, CanDo);
            RunMemoryAailabilityCheckAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(3); },
                CanDo);
            RunMicroscopeSensorCheckAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(4); },
                CanDo);
            LightSourceCheckAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(5); }, CanDo);
            StatusLightTestAsyncCommand = new DelegateCommand(async () => { await StartDiagnosticsJob(6); }, CanDo);

            LinkCommand = new DelegateCommand(Link);
            
            // The activity raises TestIsRunning on each set, so this handler is what re-enables
            // the buttons once a test ends.
            activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunBatteryStateCheckAsyncCommand.RaiseCanExecuteChanged();
            RunFanCheckAsyncCommand.RaiseCanExecuteChanged();
            RunMemoryAailabilityCheckAsyncCommand.RaiseCanExecuteChanged();
            RunMicroscopeSensorCheckAsyncCommand.RaiseCanExecuteChanged();
            LightSourceCheckAsyncCommand.RaiseCanExecuteChanged();
            LightSourceCheckAsyncCommand.RaiseCanExecuteChanged();
            StatusLightTestAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => Instruction);
        }
        public override bool CanProceed()
        {
            // Proceeding needs every mandatory result plus no test in progress; the activity's
            // check also sets it ReadyToFinish outside a workflow.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        public override Instruction Instruction
        {
            get
            {
                // A running test overrides the state text: the status light test gets the
                // check-and-test instruction and any other test gets the waiting text.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(CellulaText.CheckAndTestInstruction, " ");
                    }
                    return new Instruction(CellulaText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }
                // Started, ReadyToFinish and Finishing all show the same instruction; any other
                // state throws ArgumentOutOfRangeException, so the getter must not be read in
                // other states.
                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(CellulaText.ClickTheTestButtons, Text.ClickFinishInstruction);
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Finishing:
                        return new Instruction(CellulaText.ClickTheTestButtons, Text.ClickFinishInstruction);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Opens the same document key that HasLink checks.
        /// </summary>
        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }

        /// <summary>
        /// Shared can-execute check for all six test commands, so no test button is enabled while a
        /// test runs.
        /// </summary>
        private bool CanDo()
        {
            return !TestIsRunning;
        }
        private async System.Threading.Tasks.Task StartDiagnosticsJob(int index)
        {
            // Exceptions from the activity are swallowed here; after the call returns, proceeding
            // is re-queried because a result may now be filed.
            try
            {
                await _activity.StartDiagnosticsJob(index);
                ProceedCommand.RaiseCanExecuteChanged();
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
    }
}
