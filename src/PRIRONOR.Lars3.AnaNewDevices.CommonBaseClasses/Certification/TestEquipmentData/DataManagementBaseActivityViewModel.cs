/*
 * Wraps the single DataManagementBaseActivity passed to the constructor and recomputes every
 * visibility flag, the Proceed label, the title and the instruction from the activity's State and
 * the chosen function whenever the view reads them. Dialog picks flow into DialogFileName and
 * DialogFolderName, and each change re-evaluates whether Proceed is enabled. The Proceed and Reset
 * commands are gated by CanProceed and CanReset, and any confirmation is raised before the
 * forwarded activity call. Derived view models decide through ShowNewFileName and DataHasNoErrors
 * whether a generated name is shown and whether edited data may be saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Style.Controls;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    /// <summary>
    /// Binds a DataManagementBaseActivity to the view: mirrors its function and dialog paths,
    /// decides which controls show, and routes confirmations before forwarding Proceed and Reset.
    /// </summary>
    public abstract class DataManagementBaseActivityViewModel : ValidatableObservableObject, IViewModel
    {
        /// <summary>
        /// The activity owns the wizard state; this class never sets State itself and only reads
        /// it, so every derived property is as current as its last read.
        /// </summary>
        private readonly DataManagementBaseActivity _activity;
        
        /// <summary>
        /// Read from the activity on each SelectFile call, so the filter uses whatever signatures
        /// the derived activity reports at that moment.
        /// </summary>
        private String[] _fileSignatures => _activity.FileSignatures;

        public String Name => _activity.Name;

        /// <summary>
        /// The folder and file commands have no can-execute predicate and stay enabled; only
        /// Proceed and Reset are gated.
        /// </summary>
        public DelegateCommand SelectFolderCommand { get; }
        public DelegateCommand SelectFileCommand { get; }
        public DelegateCommand ProceedCommand { get; }
        public DelegateCommand ResetCommand { get; }

        /// <summary>
        /// Raising a request hands a Confirmation to whatever the view binds to these properties;
        /// the callback passed with it receives the user's answer.
        /// </summary>
        public InteractionRequest<IConfirmation> CancelConfirmationRequest { get; }
        public InteractionRequest<IConfirmation> SettingsChangedCommentRequest { get; }
        public InteractionRequest<IConfirmation> FileNameChangeConfirmationRequest { get; }

        /// <summary>
        /// Unlike FunctionTitleText, which asks the activity, this reads the view model's own
        /// stored copy, kept in step by the registration in the constructor.
        /// </summary>
        public TestEquipmentManagmentDataFunction ActivityFunction
        {
            get { return GetProperty<TestEquipmentManagmentDataFunction>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
            }
        }

        public String DialogFileName
        {
            get { return GetProperty<String>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
                // Proceed depends on the selected paths, so its enabled state must be re-evaluated
                // on every change.
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        public String DialogFolderName
        {
            get { return GetProperty<String>(); }
            set
            {
                SetProperty(value);
                RaisePropertyChanged();
                ProceedCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set by derived view models; when false, NewFileName never calls into the activity's file
        /// name generation.
        /// </summary>
        public abstract bool ShowNewFileName { get; }

        /// <summary>
        /// Reads the activity's generated name only when a derived view wants it shown; otherwise
        /// empty.
        /// </summary>
        public String NewFileName => ShowNewFileName ? _activity.NewFileName : string.Empty;

        /// <summary>
        /// A new list is built on every read; None is not offered, so the user can never pick it,
        /// although Reset sets the function back to None.
        /// </summary>
        public IEnumerable<TestEquipmentManagmentDataFunction> ActivityFunctionList =>
                new List<TestEquipmentManagmentDataFunction>
                {
                    TestEquipmentManagmentDataFunction.CreateNew,
                    TestEquipmentManagmentDataFunction.Edit,
                    TestEquipmentManagmentDataFunction.Export,
                    TestEquipmentManagmentDataFunction.Import,
                    TestEquipmentManagmentDataFunction.Delete,
                };

        /// <summary>
        /// These flags are all false outside SelectingFunction, so the selection controls disappear
        /// once editing starts or the activity finishes.
        /// </summary>
        public bool ShowActivityFunction => _activity.State == TestEquipmentDataManagementActivityState.SelectingFunction;

        public bool ShowTestEquipmentSelection => _activity.State == TestEquipmentDataManagementActivityState.SelectingFunction &&
                                  ActivityFunction == TestEquipmentManagmentDataFunction.CreateNew;
                    
        /// <summary>
        /// Every function except CreateNew acts on an existing file, so only CreateNew shows the
        /// equipment selection instead of a file box.
        /// </summary>
        public bool ShowDialogFileName => _activity.State == TestEquipmentDataManagementActivityState.SelectingFunction &&
                          (ActivityFunction == TestEquipmentManagmentDataFunction.Edit ||
                          ActivityFunction == TestEquipmentManagmentDataFunction.Import ||
                          ActivityFunction == TestEquipmentManagmentDataFunction.Export ||
                          ActivityFunction == TestEquipmentManagmentDataFunction.Delete);
        /// <summary>
        /// Only Export needs a destination folder; Import always copies into the activity's
        /// OutputPath.
        /// </summary>
        public bool ShowDialogFolderName => _activity.State == TestEquipmentDataManagementActivityState.SelectingFunction && ActivityFunction == TestEquipmentManagmentDataFunction.Export;


        /// <summary>
        /// None and CreateNew both fall to the default and give an empty title.
        /// </summary>
        public String FunctionTitleText
        {
            get
            {
                switch (_activity.ActivityFunction)
                {
                    case TestEquipmentManagmentDataFunction.Edit:
                        return Properties.CommonBaseClassesText.EditFile;
                    case TestEquipmentManagmentDataFunction.Export:
                        return Properties.CommonBaseClassesText.ExportFile;
                    case TestEquipmentManagmentDataFunction.Import:
                        return Properties.CommonBaseClassesText.ImportFIle;
                    case TestEquipmentManagmentDataFunction.Delete:
                        return Properties.CommonBaseClassesText.DeleteFile;
                    default:
                        return String.Empty;
                }
            }
        }

        public String ProceedLabel
        {
            get
            {
                switch (_activity.State)
                {
                    case TestEquipmentDataManagementActivityState.SelectingFunction:
                    case TestEquipmentDataManagementActivityState.Editing:
                        // Traced: Edit in SelectingFunction shows Next, and the same Edit in
                        // Editing shows SaveAndClose; Export, Import or Delete in
                        // SelectingFunction show Finish because the activity completes them in a
                        // single Proceed.
                        return ActivityFunction == TestEquipmentManagmentDataFunction.CreateNew || ActivityFunction == TestEquipmentManagmentDataFunction.Edit  ? (_activity.State == TestEquipmentDataManagementActivityState.Editing ? Properties.CommonBaseClassesText.SaveAndClose : PRIRONOR.Lars3.Properties.Text.Next) : PRIRONOR.Lars3.Properties.Text.Finish;
                    case TestEquipmentDataManagementActivityState.Finished:
                    case TestEquipmentDataManagementActivityState.Error:
                        return PRIRONOR.Lars3.Properties.Text.Finish;
                    // Covers Initializing, Loading and Resetting, which all show Next while
                    // CanProceed keeps Proceed disabled in Initializing and Loading.
                    default:
                        return PRIRONOR.Lars3.Properties.Text.Next;
                }
            }
        }

        /// <summary>
        /// One logger shared by all instances; it is used only by Reset's catch in this class.
        /// </summary>
        protected static readonly ILogger Logger = new Logger();


        /// <summary>
        /// The commands are created before the properties are registered; the DialogFileName and
        /// DialogFolderName setters call ProceedCommand, so a setter run before that assignment
        /// would throw a NullReferenceException.
        /// </summary>
        public DataManagementBaseActivityViewModel(DataManagementBaseActivity activity)
        {
            _activity = activity;

            CancelConfirmationRequest = new InteractionRequest<IConfirmation>();
            SettingsChangedCommentRequest = new InteractionRequest<IConfirmation>();
            FileNameChangeConfirmationRequest = new InteractionRequest<IConfirmation>();

            ProceedCommand = new DelegateCommand(Proceed, CanProceed);
            ResetCommand = new DelegateCommand(Reset, CanReset);
            SelectFolderCommand = new DelegateCommand(SelectFolder);
            SelectFileCommand = new DelegateCommand(SelectFile);

            // Keeps these three view model properties in sync with the activity's properties of
            // the same name.
            RegisterProperty(_activity, x => x.ActivityFunction);
            RegisterProperty(_activity, x => x.DialogFileName);
            RegisterProperty(_activity, x => x.DialogFolderName);
        }

        /// <summary>
        /// The dialog opens in the activity's OutputPath, where Import and editing place files.
        /// </summary>
        private void SelectFile()
        {
            // Joins the signatures with ";" to form one filter pattern, e.g. "*.xml" and "a*.xml"
            // give "*.xml;a*.xml"; null entries add an empty pattern.
            var sb = new StringBuilder();
            foreach (string fileSignature in _fileSignatures)
            {
                if (sb.Length > 0)
                {
                    sb.Append(";");
                }
                sb.Append(fileSignature ?? "");
            }
            // The filter label always names XML documents, whatever patterns the signatures
            // contribute.
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = false,
                DefaultExt = ".xml",
                Filter = $"XML documents (.xml)|{sb}",
                InitialDirectory = _activity.OutputPath
            };
            // ShowDialog returns a nullable bool; only true takes the pick, while cancel or null
            // leaves DialogFileName as it was.
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                DialogFileName = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// The rename prompt is raised before the activity proceeds; deletion happens only if the
        /// user accepts, and the old file is kept otherwise.
        /// </summary>
        private void Proceed()
        {
            // The same three conditions that DeleteOldFile checks, so the prompt appears only when
            // deletion could actually happen. Example: the user opened OutputPath\a.xml and the
            // edited data now yields b.xml, so IsFileNameChanged is true and the prompt is raised.
            if (_activity.State == TestEquipmentDataManagementActivityState.Editing &&
                ActivityFunction == TestEquipmentManagmentDataFunction.Edit && _activity.IsFileNameChanged)
            {
                // The activity is still in Editing when the callback runs, which DeleteOldFile
                // requires; if the callback ran after _activity.Proceed had moved the state on,
                // DeleteOldFile would skip the delete.
                FileNameChangeConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = Properties.CommonBaseClassesText.FileNameChanged,
                        Content = Properties.CommonBaseClassesText.DeleteOldFileMessage,
                        AcceptLabel = Properties.CommonBaseClassesText.DeleteOldFile,
                        CancelLabel = Properties.CommonBaseClassesText.KeepOldFile
                    }, r =>
                    {
                        if (r.Confirmed)
                        {
                            _activity.DeleteOldFile();
                        }
                    }
                );
            }
            // Runs whether or not a rename prompt was shown, and only after its callback when the
            // prompt blocks.
            _activity.Proceed();
        }

        /// <summary>
        /// Any exception from the activity's Reset or from re-reading model values is caught below
        /// rather than reaching the command.
        /// </summary>
        private void Reset()
        {
            try
            {
                // Only asks for confirmation when a function has been chosen; with nothing chosen,
                // reset runs directly.
                if (_activity.HasUnsavedData)
                {
                    // The activity is reset only inside the callback, so declining leaves the
                    // chosen function and both paths as they are.
                    CancelConfirmationRequest.Raise(new Confirmation(Confirmation.ConfirmationMode.YesNo)
                    {
                        Title = PRIRONOR.Lars3.Properties.Text.CancelConfirmationTitle,
                        Content = PRIRONOR.Lars3.Properties.Text.CancelConfirmationMessage
                    }, r =>
                    {
                        if (r.Confirmed)
                        {
                            _activity.Reset();
                            // Re-reads the activity values so the view model's own copies match
                            // the reset model.
                            ResetToModelValues();
                        }
                    });
                }
                else
                {
                    _activity.Reset();
                    ResetToModelValues();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the activity keeps whatever state it reached.
                Logger.Error(e);
            }
        }

        /// <summary>
        /// The picker starts in the current DialogFolderName, which is empty after a reset or after
        /// the function changes.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void SelectFolder()
        {
            var dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            dialog.Multiselect = false;
            dialog.InitialDirectory = DialogFolderName;

            CommonFileDialogResult result = dialog.ShowDialog();

            // Any result other than Ok leaves the chosen folder unchanged.
            if (result == CommonFileDialogResult.Ok)
            {
                DialogFolderName = dialog.FileName;
            }
        }


        /// <summary>
        /// Computed from State and the view model's copy of ActivityFunction on every read; derived
        /// view models can override it to supply their own texts.
        /// </summary>
        [UsedImplicitly]
        public virtual Instruction Instruction
        {
            get
            {
                switch (_activity.State)
                {
                    // With a function already chosen, the text names the file to pick and the
                    // button to press; with None, it asks for a function.
                    case TestEquipmentDataManagementActivityState.SelectingFunction:
                    // Loading shows the same instruction as selection so the text does not blank
                    // while the file is written.
                    case TestEquipmentDataManagementActivityState.Loading:
                        switch (ActivityFunction)
                        {
                            case TestEquipmentManagmentDataFunction.None:
                                return new Instruction(Properties.CommonBaseClassesText.SelectFunctionInstruction);
                            case TestEquipmentManagmentDataFunction.CreateNew:
                                return new Instruction(Properties.CommonBaseClassesText.SelectServiceToolInstruction);
                            case TestEquipmentManagmentDataFunction.Edit:
                                return new Instruction(Properties.CommonBaseClassesText.SelectFileToEdit,
                                    Properties.CommonBaseClassesText.ClickNextToEdit);
                            case TestEquipmentManagmentDataFunction.Export:
                                return new Instruction(Properties.CommonBaseClassesText.SelectFileToExport,
                                    Properties.CommonBaseClassesText.ClickNextToExport);
                            case TestEquipmentManagmentDataFunction.Import:
                                return new Instruction(Properties.CommonBaseClassesText.SelectFileToImport,
                                    Properties.CommonBaseClassesText.ClickNextToImport);
                            case TestEquipmentManagmentDataFunction.Delete:
                                return new Instruction(Properties.CommonBaseClassesText.SelectFileToDelete,
                                    Properties.CommonBaseClassesText.ClickNextToDelete);
                            default:
                                return new Instruction(String.Empty);
                        }
                    // Error texts depend on the function that was active when the activity moved
                    // into Error, including a failure during initialization, which reaches the
                    // default case because the function is still None.
                    case TestEquipmentDataManagementActivityState.Error:
                        switch (ActivityFunction)
                        {
                            case TestEquipmentManagmentDataFunction.CreateNew:
                                return new Instruction(Properties.CommonBaseClassesText.FailedToSaveFile, InstructionCharacter.Error);
                            case TestEquipmentManagmentDataFunction.Edit:
                                // Edit fails either while reading the file (before editing begins)
                                // or while saving it; IsEditing tells them apart.
                                return new Instruction( _activity.IsEditing ? Properties.CommonBaseClassesText.FailedToSaveFile : Properties.CommonBaseClassesText.FailedToReadFile, InstructionCharacter.Error);
                            case TestEquipmentManagmentDataFunction.Export:
                                return new Instruction(Properties.CommonBaseClassesText.FailedToExportFile, InstructionCharacter.Error);
                            case TestEquipmentManagmentDataFunction.Import: 
                                // Import failure names the same-source-and-destination case as the
                                // explanation shown to the user.
                                return new Instruction(Properties.CommonBaseClassesText.FileCannotBeImported, Properties.CommonBaseClassesText.SourceAndDestinationMustBeDifferent, InstructionCharacter.Error);
                            case TestEquipmentManagmentDataFunction.Delete:
                                return new Instruction(Properties.CommonBaseClassesText.FailedToDeleteFile, InstructionCharacter.Error);
                            default:
                                return new Instruction(Properties.CommonBaseClassesText.FailedToLoad, InstructionCharacter.Error);
                        }
                    // CreateNew and Edit fall to the default and get an empty text; their Editing
                    // step sets Finished and raises completion in the same Proceed call.
                    case TestEquipmentDataManagementActivityState.Finished:
                        switch (ActivityFunction)
                        {
                            case TestEquipmentManagmentDataFunction.Export:
                            case TestEquipmentManagmentDataFunction.Import:
                                return new Instruction(Properties.CommonBaseClassesText.ImportExportSuccessful,
                                    Properties.CommonBaseClassesText.ClickFinishToCloseActivity, InstructionCharacter.Info);
                            case TestEquipmentManagmentDataFunction.Delete:
                                return new Instruction(Properties.CommonBaseClassesText.DeleteSuccessful,
                                    Properties.CommonBaseClassesText.ClickFinishToCloseActivity, InstructionCharacter.Info);
                            default:
                                return new Instruction(String.Empty);
                        }
                    // Editing is reached only through CreateNew or Edit, so other functions give
                    // empty text here.
                    case TestEquipmentDataManagementActivityState.Editing:
                        switch (ActivityFunction)
                        {
                            case TestEquipmentManagmentDataFunction.CreateNew:
                                return new Instruction(Properties.CommonBaseClassesText.CreateNewInstruction,
                                    Properties.CommonBaseClassesText.ClickSaveAndCloseToSaveFile);
                            case TestEquipmentManagmentDataFunction.Edit:
                                return new Instruction(Properties.CommonBaseClassesText.EditFileInstruction,
                                    Properties.CommonBaseClassesText.ClickSaveAndCloseToSaveChanges);
                            default:
                                return new Instruction(String.Empty);
                        }
                    // Reached in Initializing and Resetting, where no guidance is shown.
                    default:
                        return new Instruction(String.Empty);
                }
            }
        }

        /// <summary>
        /// Enabling rules per state: selection needs the paths each function uses, editing needs
        /// valid data, and Loading or Initializing never proceed.
        /// </summary>
        public bool CanProceed()
        {
            // Example: Export with a file chosen but no folder returns false; choosing the folder
            // sets DialogFolderName, whose setter re-raises CanExecuteChanged, and the same check
            // then returns true.
            switch (_activity.State)
            {
                case TestEquipmentDataManagementActivityState.Initializing:
                    return false;
                
                case TestEquipmentDataManagementActivityState.SelectingFunction:
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.CreateNew)
                        return true;
                    // The path is checked only for being non-empty; whether the file exists is
                    // left to the activity, whose failures move it into Error.
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.Edit && !String.IsNullOrEmpty(DialogFileName))
                        return true;
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.Import && !String.IsNullOrEmpty(DialogFileName))
                        return true;
                    // Export alone needs both the source file and the destination folder.
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.Export && !String.IsNullOrEmpty(DialogFileName) && !String.IsNullOrEmpty(DialogFolderName))
                        return true;
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.Delete && !String.IsNullOrEmpty(DialogFileName))
                        return true;
                    return false;
                
                // Validation belongs to the derived view model; Proceed here saves, so it stays
                // disabled while the edited data has errors.
                case TestEquipmentDataManagementActivityState.Editing:
                    if (ActivityFunction == TestEquipmentManagmentDataFunction.CreateNew || ActivityFunction == TestEquipmentManagmentDataFunction.Edit)
                        return DataHasNoErrors;
                    return false;
                
                case TestEquipmentDataManagementActivityState.Loading:
                    return false;
                
                // Error and Finished stay enabled so Proceed can close the activity.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Reset is blocked while resetting or writing, and in Error, where only finishing is
        /// offered.
        /// </summary>
        public bool CanReset()
        {
            // Allowed in Initializing, SelectingFunction, Editing and Finished; in Editing, a
            // reset after confirmation discards the edited data through the activity's
            // ResetInternal.
            return (_activity.State != TestEquipmentDataManagementActivityState.Resetting &&
                    _activity.State != TestEquipmentDataManagementActivityState.Loading &&
                    _activity.State != TestEquipmentDataManagementActivityState.Error);
        }

        /// <summary>
        /// Supplied by derived view models from their own validation; CanProceed consults it only
        /// in the Editing state for CreateNew and Edit.
        /// </summary>
        protected abstract bool DataHasNoErrors { get; }
    }

}
