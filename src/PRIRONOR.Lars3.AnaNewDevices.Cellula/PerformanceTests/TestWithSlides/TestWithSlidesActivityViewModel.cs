/*
 * Drives the view of the slide concentration test step. Six commands each start one concentration
 * job on the activity and are disabled while a test runs. Every property change on the activity
 * refreshes all command states and the Instruction, ShowResults and collection bindings, because
 * the activity state they read is not observable otherwise. How the step proceeds depends on
 * whether it is part of a workflow.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;

namespace PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides
{
    public class TestWithSlidesActivityViewModel : ChecklistActivityViewModel
    {
        private readonly TestWithSlidesActivity _activity;

        public DelegateCommand RunConcentr_1_TestAsyncCommand { get; }
        public DelegateCommand RunConcentr_2_TestAsyncCommand { get; }
        public DelegateCommand RunConcentr_3_TestAsyncCommand { get; }
        public DelegateCommand RunConcentr_4_TestAsyncCommand { get; }
        public DelegateCommand RunConcentr_5_TestAsyncCommand { get; }
        public DelegateCommand RunConcentr_6_TestAsyncCommand { get; }

        /// <summary>
        /// Has no notification of its own; views learn of changes through ActivityOnPropertyChanged
        /// re-raising CanExecute and Instruction.
        /// </summary>
        public bool TestIsRunning { get { return _activity.TestIsRunning; } }

        /// <summary>
        /// True only when the step is finished, no test is running and at least one result exists.
        /// </summary>
        public bool ShowResults
        {
            get
            {
                return (_activity.State == ChecklistActivityState.Finished) 
                    && (!TestIsRunning) 
                    && (_activity.SlideTestResultsCollection.Count > 0);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ISlideTestData> SlideTestDataCollection
        {
            get { return _activity.SlideTestDataCollection; }
        }

        public System.Collections.ObjectModel.ObservableCollection<ISlideTestResults> SlideTestResultsCollection
        {
            get { return _activity.SlideTestResultsCollection; }
        }

        public TestWithSlidesActivityViewModel(TestWithSlidesActivity activity) : base(activity)
        {
            _activity = activity;

            // Commands
            RunConcentr_1_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_1_Test), CanDo);
            RunConcentr_2_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_2_Test), CanDo);
            RunConcentr_3_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_3_Test), CanDo);
            RunConcentr_4_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_4_Test), CanDo);
            RunConcentr_5_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_5_Test), CanDo);
            RunConcentr_6_TestAsyncCommand = new DelegateCommand(async () => await StartConcentration(CellulaTest.Concentration_6_Test), CanDo);


            // This subscription is what keeps the commands and bound properties in step with the
            // activity.
            activity.PropertyChanged += ActivityOnPropertyChanged;
        }

        /// <summary>
        /// The property name is ignored, so any change refreshes all six commands, ProceedCommand
        /// and the four bound properties.
        /// </summary>
        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunConcentr_1_TestAsyncCommand.RaiseCanExecuteChanged();
            RunConcentr_2_TestAsyncCommand.RaiseCanExecuteChanged();
            RunConcentr_3_TestAsyncCommand.RaiseCanExecuteChanged();
            RunConcentr_4_TestAsyncCommand.RaiseCanExecuteChanged();
            RunConcentr_5_TestAsyncCommand.RaiseCanExecuteChanged();
            RunConcentr_6_TestAsyncCommand.RaiseCanExecuteChanged();

            ProceedCommand.RaiseCanExecuteChanged();

            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(ShowResults));
            RaisePropertyChanged(nameof(SlideTestDataCollection));
            RaisePropertyChanged(nameof(SlideTestResultsCollection));
        }

        private bool CanDo()
        {
            return !TestIsRunning;
        }

        /// <summary>
        /// Outside a workflow this check has a side effect: whenever no test is running it moves
        /// the step to Finished, which Proceed relies on. Inside a workflow it only allows
        /// proceeding once all mandatory tests are done.
        /// </summary>
        public override bool CanProceed()
        {
            if (!_activity.IsPartOfAWorkflow)
            {
                if (!TestIsRunning)
                {
                    _activity.State = ChecklistActivityState.Finished;
                }
                return (!TestIsRunning);
            }

            return _activity.AreAllMandatoryTestsDone();
        }

        /// <summary>
        /// Outside a workflow CanProceed has put the step in Finished, where the base Proceed does
        /// nothing: Finish finishes and records it here.
        /// </summary>
        public override void Proceed()
        {
            // Inside a workflow the base checklist handling applies unchanged.
            if (_activity.IsPartOfAWorkflow)
            {
                base.Proceed();
                return;
            }
            _activity.Finish();
        }

        /// <summary>
        /// Exceptions from the job are caught and traced here, since an async delegate has no caller to
        /// rethrow to and an escaping exception would crash the UI.
        /// </summary>
        private async Task StartConcentration(CellulaTest test)
        {
            try
            {
                await _activity.StartConcentrationJob(test);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Concentration test {0} failed: {1}", test, ex);
            }
        }

        /// <summary>
        /// A running test takes priority over the state. Started shows the slide instructions.
        /// Finished and ReadyToFinish show a warning instead when a wrong slide package was
        /// detected.
        /// </summary>
        public override Instruction Instruction
        {
            get
            {
                if (_activity.TestIsRunning)
                {
                    return new Instruction(CellulaText.CheckAndTestInstruction, " ");
                }

                switch (_activity.State)
                {
                    case ChecklistActivityState.Started:
                        return new Instruction(CellulaText.TestWithPfkSlidesInstructions, Text.ClickFinishInstruction);
                    case ChecklistActivityState.Finished:
                    case ChecklistActivityState.ReadyToFinish:
                        if (_activity.WrongSlidePackageDetected)
                        {
                            return new Instruction(CellulaText.TestWithPfkSlidesInstructions3, Text.FinishInstruction,
                                InstructionCharacter.Warning);
                        }
                        else
                        {
                            return new Instruction(CellulaText.TestWithPfkSlidesInstructions, Text.FinishInstruction);
                        }

                    default:
                        // Any other state makes the getter throw. The getter is re-read on every
                        // activity property change, so a step in such a state throws from the
                        // binding.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
