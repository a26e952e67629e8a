/*
 * Exposes the interface checks to the view through six commands, one per test index, which start
 * jobs on the activity. The instruction text and the proceed button follow the activity's state.
 * Every PropertyChanged from the activity, including each TestIsRunning assignment, makes the view
 * re-query all test commands, the proceed command and Instruction, so the test buttons stay
 * disabled while a test runs. A link command opens a document by key through the media manager.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests
{
    public class InterfaceTestsActivityViewModel : ChecklistActivityViewModel
    {

        private readonly InterfaceTestsActivity _activity;
        private readonly IMediaManager _mediaManager;

        public DelegateCommand LinkCommand { get; }
        public bool TestIsRunning => _activity.TestIsRunning;
        /// <summary>
        /// Private copy of the activity flag, read only by Instruction.
        /// </summary>
        bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        public DelegateCommand RunUsbcPortTestAsyncCommand { get; }
        public DelegateCommand RunWifiModuleTestAsyncCommand { get; }
        public DelegateCommand RunRfIdReaderTestAsyncCommand { get; }
        public DelegateCommand RunAdapterDetectionTestAsyncCommand { get; }
        public DelegateCommand RunSampleCarrierDetectionTestAsyncCommand { get; }
        public DelegateCommand RunMicroscopeSensorCleanlinessTestAsyncCommand { get; }


        #region CONSTRUCTORS
        public InterfaceTestsActivityViewModel(InterfaceTestsActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // Indexes 1 to 6 must match the cases in InterfaceTestsActivity.StartInterfaceTestJob.
            // CanDo disables each command while any test is running.
            RunUsbcPortTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(1); }, CanDo);
            RunWifiModuleTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(2); }, CanDo);
            RunRfIdReaderTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(3); }, CanDo);
            RunAdapterDetectionTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(4); }, CanDo);
            RunSampleCarrierDetectionTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(5); }, CanDo);
            RunMicroscopeSensorCleanlinessTestAsyncCommand = new DelegateCommand(async () => { await StartInterfaceJob(6); }, CanDo);

            LinkCommand = new DelegateCommand(Link);

            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        #endregion
        #region METHODS
        /// <summary>
        /// Refreshes on any activity property without checking its name.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RunUsbcPortTestAsyncCommand.RaiseCanExecuteChanged();
            RunWifiModuleTestAsyncCommand.RaiseCanExecuteChanged();
            RunRfIdReaderTestAsyncCommand.RaiseCanExecuteChanged();
            RunAdapterDetectionTestAsyncCommand.RaiseCanExecuteChanged();
            RunSampleCarrierDetectionTestAsyncCommand.RaiseCanExecuteChanged();
            RunMicroscopeSensorCleanlinessTestAsyncCommand.RaiseCanExecuteChanged();


            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }
        public override bool CanProceed()
        {
            // AreAllMandatoryTestsDone is evaluated first, so outside a workflow it runs, together
            // with its state change, even while a test is running.
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning;
        }
        #endregion
        #region PROPERTIES
        public override Instruction Instruction
        {
            get
            {
                // While a test runs, the instruction depends on NeedsDeviceGuiAttention; otherwise
                // it depends on the activity state.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(CellulaText.CheckAndTestInstruction, "");
                    }
                    else
                    {
                        return new Instruction(CellulaText.TestIsRunningWaitingForTheResult, "\r");
                    }
                }
                else
                {
                    // Started, Finishing and ReadyToFinish all give the same instruction; any
                    // other state makes the getter throw ArgumentOutOfRangeException.
                    return _activity.State switch
                    {
                        ChecklistActivityState.Started
                            => new Instruction(CellulaText.ClickTheTestButtons, Text.ClickFinishInstruction),
                        ChecklistActivityState.Finishing or ChecklistActivityState.ReadyToFinish
                            => new Instruction(CellulaText.ClickTheTestButtons, Text.ClickFinishInstruction),
                        _ => throw new ArgumentOutOfRangeException(),
                    };
                }
            }
        }
        private void Link()
        {
            // Opens the document under the same key that HasLink checks.
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }
        private bool CanDo()
        {
            return !TestIsRunning;
        }

        /// <summary>
        /// Exceptions are swallowed here; the activity already catches failures of its own jobs.
        /// Proceed is re-evaluated once the job's awaited part returns.
        /// </summary>
        private async Task StartInterfaceJob(int index)
        {

            try
            {
                await _activity.StartInterfaceTestJob(index);
                ProceedCommand.RaiseCanExecuteChanged();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// True when the media manager reports the document for Link's key as available.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");

    }
}
