/*
 * Connects the pressure sensor activity to its view. It offers a run command that is enabled only
 * while no test is running, and a link command that opens a document. Every activity property
 * change re-evaluates the run and proceed commands and the instruction. The instruction depends
 * first on whether a test is running and then on the activity state.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.PressureSensorTest
{
    #region Using Directives

    #endregion

    public class PressureSensorTestActivityViewModel : ChecklistActivityViewModel
    {
        private readonly PressureSensorTestActivity _activity;
        private readonly IMediaManager _mediaManager;

        #region Constructors

        public PressureSensorTestActivityViewModel(PressureSensorTestActivity activity, IMediaManager mediaManager)
            : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            // CanDo gates the command. The command does not await the async lambda, so
            // StartFunctionTestJob handles its own exceptions.
            RunPressureSensorTestAsyncCommand = new DelegateCommand(async () => await StartFunctionTestJob(NineFocusTest.PressureSensorTest),CanDo);
            LinkCommand = new DelegateCommand(Link);
            _activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// Reacts to any activity property change, whatever its name, so TestIsRunning changes from
        /// the executor handler update the buttons and the instruction.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           RunPressureSensorTestAsyncCommand.RaiseCanExecuteChanged();
           ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }

        public DelegateCommand LinkCommand { get; }

        #endregion
        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;
        /// <summary>
        /// Proceeding needs the mandatory test to be done, no test running and no validation
        /// errors.
        /// </summary>
        public override bool CanProceed()
        {
            return _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;
        }

        /// <summary>
        /// While a test runs, the check-and-test text is shown when the activity flagged device
        /// attention. The activity sets that flag for every pressure sensor run.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {

                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                    {
                        return new Instruction(NineFocusText.CheckAndTestInstruction, " ");
                    }

                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult+"\r\n\r\n");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.AwaitingStart:
                        return new Instruction(NineFocusText.ClickTheTestButtons,
                        Text.ClickFinishInstruction);

                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.ReadyToFinish:
                        return new Instruction(NineFocusText.ClickTheTestButtons,
                           Text.ClickFinishInstruction);

                    // Any state other than these three throws, so this getter must only be read in
                    // AwaitingStart, Started or ReadyToFinish.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <summary>
        /// Opens the document under the same key that HasLink checks.
        /// </summary>
        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }
        public DelegateCommand RunPressureSensorTestAsyncCommand { get; }

        private bool CanDo()
        {
            return !TestIsRunning;
        }
        /// <summary>
        /// Refreshes the proceed command after the activity returns. An escaping exception is
        /// caught and dropped, so the command's lambda never faults.
        /// </summary>
        private async Task StartFunctionTestJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartFunctionTestJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
            }
            catch (Exception)
            {
            }
        }
        public bool TestIsRunning => _activity.TestIsRunning;

        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
    }
}
