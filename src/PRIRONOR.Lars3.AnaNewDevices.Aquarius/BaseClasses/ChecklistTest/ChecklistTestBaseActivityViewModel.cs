using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using Prism.Commands;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Activity.MultipleChecklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// The view model for the view
    /// </summary>
    /// <seealso cref="ValidatableObservableObject" />
    /// <seealso cref="IViewModel" />
    public abstract class ChecklistTestBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        private readonly ChecklistTestBaseActivity _activity;
        private readonly IMediaManager _mediaManager;

        /// <summary>
        /// Checklist execute command
        /// </summary>
        public DelegateCommand<IChecklistTestItem> ExecuteTestCommand { get; }

        /// <summary>
        /// Name of the task
        /// </summary>
        public string Name => _activity.Name;

        /// <summary>
        /// Is execute enabled
        /// </summary>
        /// <param name="checklistTestItem">The checklist test item</param>
        /// <returns>True if method can be executed.</returns>
        protected virtual bool CanExecuteTest(IChecklistTestItem checklistTestItem)
        {
            // The item argument is not read, which lets CanProceed pass null. Validation errors
            // block a run just as a running test does.
            return !IsTestRunning && !HasErrors;
        }

        /// <summary>
        /// Open the Service manual for the associated checklist.
        /// </summary>
        public DelegateCommand OpenServiceManualCommand { get; }

        /// <summary>
        /// Indicates if the test is running
        /// </summary>
        public bool IsTestRunning => !(_activity.ChecklistTestState == ChecklistTestState.ErrorState ||
                                       _activity.ChecklistTestState == ChecklistTestState.ReadingResultError ||
                                       _activity.ChecklistTestState == ChecklistTestState.InitializeState ||
                                       _activity.ChecklistTestState == ChecklistTestState.MethodCancelledState ||
                                       _activity.ChecklistTestState == ChecklistTestState.MethodFinishedState ||
                                       _activity.ChecklistTestState == ChecklistTestState.SelectConfigFileState ||
                                       _activity.ChecklistTestState == ChecklistTestState.StartMethodErrorState ||
                                       _activity.ChecklistTestState == ChecklistTestState.ExecuteMethodErrorState);

        /// <summary>
        /// Indicates that user can edit <see cref="Remarks" />
        /// </summary>
        public bool CanEditRemarks => !IsTestRunning;

        /// <summary>
        /// Indicates if the view can edit data
        /// </summary>
        public bool CanEdit => !IsTestRunning;

        /// <summary>
        /// If remarks will is availabe
        /// </summary>
        public virtual bool ShowRemarks => true;

        /// <summary>
        /// Return true if user can proceed to next instruction
        /// </summary>
        /// <returns>True of task can be finished</returns>
        public virtual bool CanProceed()
        {
            // Finishing needs the same conditions as starting a test, plus the activity's own
            // CanFinish.
            return CanExecuteTest(null) && _activity.CanFinish;
        }

        /// <summary>
        /// What checks are made
        /// </summary>
        public IEnumerable<IChecklistTest> ChecklistTests => _activity.ChecklistTests;

        /// <summary>
        /// What checks are made
        /// </summary>
        public IEnumerable<IChecklistItemOption> ChecklistOptions => _activity.ChecklistOptions;

        /// <summary>
        /// Use this command to proceed to next instructions
        /// </summary>
        public DelegateCommand ProceedCommand { get; }

        /// <summary>
        /// Instruction information
        /// </summary>
        public virtual Instruction Instruction
        {
            get
            {
                // Built on every read. Activity_PropertyChanged raises a change for it on any
                // activity change, so the text follows the test state.
                return IsTestRunning
                           ? new Instruction(AquariusText.TestIsRunning, AquariusText.PerformTestAndReturnToLars)
                           : new Instruction(
                                 AquariusText.ClickTheTestButtonToStartTest,
                                 AquariusText.ClickFinishToEndTheTask);
            }
        }

        /// <summary>
        /// Remarks of testing
        /// </summary>
        public string Remarks
        {
            // The constructors register this property against the activity's Remarks.
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        /// <summary>
        /// Remarks title, if <see cref="ChecklistTestBaseActivity.IsRemarkForInternalUseOnly"/> is set, default is <see cref="Text.RemarksTitleInternalUseOnly"/>
        /// </summary>
        public string RemarkTitle =>
            _activity.IsRemarkForInternalUseOnly 
                ? Text.RemarksTitleInternalUseOnly 
                : Text.RemarksTitle;

        /// <summary>
        /// Localization service manual (this can be over ridden in descentant classes)
        /// </summary>
        protected virtual string ChecklistServiceManualNumber { get; } = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistTestBaseActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <exception cref="System.ArgumentNullException">activity</exception>
        public ChecklistTestBaseActivityViewModel(ChecklistTestBaseActivity activity)
        {
            // This constructor leaves the media manager and OpenServiceManualCommand unset, so
            // HasServiceManual reports false.
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));

            // The commands must exist before the handlers below are attached, because both
            // handlers call RaiseCanExecuteChanged on them.
            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ExecuteTestCommand = new DelegateCommand<IChecklistTestItem>(ExecuteTest, CanExecuteTest);

            // Any activity property change refreshes the instruction, remark editing, test list
            // and command states.
            _activity.PropertyChanged += Activity_PropertyChanged;
            // HasErrors gates both commands, so a change in validation must re-query them.
            ErrorsChanged += ViewModel_ErrorsChanged;

            // Without this registration the remark is not tied to the activity's Remarks.
            RegisterProperty<string>(_activity, nameof(ChecklistTestBaseActivity.Remarks));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChecklistTestBaseActivityViewModel" /> class.
        /// </summary>
        /// <param name="activity">The activity</param>
        /// <param name="mediaManager">The media manager.</param>
        public ChecklistTestBaseActivityViewModel(ChecklistTestBaseActivity activity, IMediaManager mediaManager)
        {
            _activity = activity ?? throw new ArgumentNullException(nameof(activity));
            // Unlike the other constructor, this one requires a media manager, which the service
            // manual command uses.
            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ExecuteTestCommand = new DelegateCommand<IChecklistTestItem>(ExecuteTest, CanExecuteTest);
            // Only this constructor creates the service manual command.
            OpenServiceManualCommand = new DelegateCommand(OpenServiceManual);

            _activity.PropertyChanged += Activity_PropertyChanged;
            ErrorsChanged += ViewModel_ErrorsChanged;

            RegisterProperty<string>(_activity, nameof(ChecklistTestBaseActivity.Remarks));
        }

        /// <summary>
        /// Open the service manual for Aquarius Tools.
        /// </summary>
        private void OpenServiceManual()
        {
             // The document number comes from ChecklistServiceManualNumber, which derived classes
             // override.
             _mediaManager.OpenDocument(ChecklistServiceManualNumber);
        }

        /// <summary>
        /// Returns true if a Service manual was located for this test.
        /// </summary>
        public bool HasServiceManual => _mediaManager?.IsDocumentAvailable(ChecklistServiceManualNumber) ?? false;

        /// <summary>
        /// Updates the view
        /// </summary>
        private void Activity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for every activity property and not only the state, because IsTestRunning and
            // the derived members read the activity directly.
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(CanEditRemarks));
            RaisePropertyChanged(nameof(ChecklistTests));
            ExecuteTestCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handles changes in validation status.
        /// </summary>
        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ExecuteTestCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Executes the checklist test.
        /// </summary>
        /// <param name="checklistTestItem">The checklist test item.</param>
        public async void ExecuteTest(IChecklistTestItem checklistTestItem)
        {
            // Async void so that it can serve as the command's execute delegate.
            await _activity.ExecuteTest(checklistTestItem);
        }

        /// <summary>
        /// Proceeds the specified operation.
        /// </summary>
        public virtual async void Proceed()
        {
            // Async void, so an exception that escaped here would not reach the command. Failures
            // are handled inside.
            try
            {
                // Cancellation is an expected outcome and is ignored. Any other failure is only
                // logged.
                await _activity.Finish();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Label for the Proceed command / button
        /// </summary>
        public virtual string ProceedLabel => AquariusText.Finish;

        /// <summary>
        /// The logger
        /// </summary>
        private static readonly ILogger Logger = new Logger();
    }
}
