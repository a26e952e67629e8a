/*
 * Drives a step-by-step activity for managing test equipment data files. The user picks a function
 * (create, edit, export, import or delete) and fills in file and folder names, and repeated calls
 * to Proceed move a state machine from SelectingFunction through Editing and Loading to Finished
 * or Error. Derived classes supply the data handling through Initialize, InitializeData,
 * GenerateXml, GetFileName and ResetInternal, while this class copies and deletes files itself.
 * Any failure in a step is logged and becomes a Failed result and the Error state instead of being
 * thrown. After editing, completion is signalled in the same call; otherwise it waits for the
 * Proceed call made once Finished or Error is reached.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Logging;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.TestEquipmentData
{
    public abstract class DataManagementBaseActivity : BaseActivity
    {
        /// <summary>
        /// Import copies files into this folder, and IsFileNameChanged builds the new file's full
        /// path from it.
        /// </summary>
        public readonly string OutputPath = CommonBaseConstants.ConfigDataPath;
        private static readonly ILogger Logger = new Logger();
        private TestEquipmentManagmentDataFunction _activityFunction;

        private TestEquipmentDataManagementActivityState _state;
        private String _dialogFileName;
        public abstract String[] FileSignatures { get; }
        private String _dialogFolderName;

        protected abstract void Initialize();
        /// <summary>
        /// Set true once Create or Edit moves into the Editing state; within this class only Reset
        /// clears it.
        /// </summary>
        public bool IsEditing { get; protected set; }

        public TestEquipmentManagmentDataFunction ActivityFunction
        {
            get { return _activityFunction; }
            // Changing the function empties DialogFileName and DialogFolderName after notifying,
            // so the function must be chosen before those names are filled in; assigning the same
            // value leaves them untouched.
            set
            {
                if (value == _activityFunction) return;
                _activityFunction = value;
                RaisePropertyChanged(nameof(ActivityFunction));
                ClearDialogTextBoxes();
            }
        }

        public TestEquipmentDataManagementActivityState State
        {
            get { return _state; }
            protected set
            {
                if (value == _state) return;
                _state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public String DialogFileName
        {
            get { return _dialogFileName; }
            set
            {
                if (value == _dialogFileName) return;
                _dialogFileName = value;
                RaisePropertyChanged(nameof(DialogFileName));
            }
        }

        public String DialogFolderName
        {
            get { return _dialogFolderName; }
            set
            {
                if (value == _dialogFolderName) return;
                _dialogFolderName = value;
                RaisePropertyChanged(nameof(DialogFolderName));
            }
        }

        public override bool HasUnsavedData
        {
            get
            {
                // True as soon as any function other than None is chosen, including Export, Import
                // and Delete, whether or not any data was edited.
                return ActivityFunction != TestEquipmentManagmentDataFunction.None;
            }
        }

        /// <summary>
        /// Runs the derived Initialize before entering SelectingFunction; if it or the base
        /// initialization throws, the exception is logged and swallowed, leaving a Failed result
        /// and the Error state.
        /// </summary>
        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            try
            {
                Initialize();
                State = TestEquipmentDataManagementActivityState.SelectingFunction;

                await base.OnInitializeAsync(cancellationToken);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Result = ExecutorResult.Failed;
                State = TestEquipmentDataManagementActivityState.Error;
            }
        }

        /// <summary>
        /// Each call performs one step chosen by State. In SelectingFunction it carries out the
        /// chosen function, in Editing it saves through GenerateXml, and in Error or Finished it
        /// raises completion. For example, Delete needs two calls: the first deletes DialogFileName
        /// and reaches Finished, and the second raises completion. With ActivityFunction None, or
        /// in Loading or Resetting, the call does nothing.
        /// </summary>
        public void Proceed()
        {
            switch (State)
            {
                case TestEquipmentDataManagementActivityState.SelectingFunction:
                    try
                    {
                        switch (ActivityFunction)
                        {
                            case TestEquipmentManagmentDataFunction.CreateNew:
                                // Create starts with the default empty path, while Edit passes the
                                // chosen file's full path to InitializeData.
                                InitializeData(ActivityFunction);
                                State = TestEquipmentDataManagementActivityState.Editing;
                                IsEditing = true;
                                break;
                            
                            case TestEquipmentManagmentDataFunction.Edit:
                                InitializeData(ActivityFunction, DialogFileName);
                                State = TestEquipmentDataManagementActivityState.Editing;
                                IsEditing = true;
                                break;

                            case TestEquipmentManagmentDataFunction.Export:
                                // Only the file name part is kept, so a source file b.xml exported
                                // to folder out ends up as out\b.xml, overwriting any file already
                                // there.
                                var fileName = System.IO.Path.GetFileName(DialogFileName);
                                if (fileName != null)
                                {
                                    System.IO.File.Copy(DialogFileName, System.IO.Path.Combine(DialogFolderName, fileName), true);
                                }
                                Result = ExecutorResult.Passed;
                                State = TestEquipmentDataManagementActivityState.Finished;
                                break;
                            
                            case TestEquipmentManagmentDataFunction.Import:
                                var fName = System.IO.Path.GetFileName(DialogFileName);
                                if (fName != null)
                                {
                                    // Copies with overwrite enabled, so an existing file of the
                                    // same name in OutputPath is replaced.
                                    System.IO.File.Copy(DialogFileName, System.IO.Path.Combine(OutputPath, fName), true);
                                }
                                Result = ExecutorResult.Passed;
                                State = TestEquipmentDataManagementActivityState.Finished;
                                break;

                            case TestEquipmentManagmentDataFunction.Delete:
                                System.IO.File.Delete(DialogFileName);
                                Result = ExecutorResult.Passed;
                                State = TestEquipmentDataManagementActivityState.Finished;
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        Result = ExecutorResult.Failed;
                        State = TestEquipmentDataManagementActivityState.Error;
                    }
                    break;
                
                case TestEquipmentDataManagementActivityState.Editing:
                    try
                    {
                        // Listeners see Loading while GenerateXml runs; on success the state
                        // becomes Finished and completion is raised in this same call.
                        State = TestEquipmentDataManagementActivityState.Loading;
                        GenerateXml();
                        Result = ExecutorResult.Passed;
                        State = TestEquipmentDataManagementActivityState.Finished;
                        RaiseCompleted();
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                        Result = ExecutorResult.Failed;
                        State = TestEquipmentDataManagementActivityState.Error;
                    }
                    break;
                
                case TestEquipmentDataManagementActivityState.Error:
                    RaiseCompleted();
                    break;

                case TestEquipmentDataManagementActivityState.Finished:
                    RaiseCompleted();
                    break;
            }
        }

        /// <summary>
        /// Recomputed from the derived GetFileName on every read, so it follows the current edited
        /// data.
        /// </summary>
        public String NewFileName => GetFileName();

        /// <summary>
        /// Deletes the original file only during an Edit whose new name differs from it, so a
        /// renamed file does not leave its old copy behind.
        /// </summary>
        public void DeleteOldFile()
        {
            if (State == TestEquipmentDataManagementActivityState.Editing &&
                ActivityFunction == TestEquipmentManagmentDataFunction.Edit && IsFileNameChanged)
            {
                System.IO.File.Delete(DialogFileName);
            }
        }

        /// <summary>
        /// Compares full paths case-insensitively by upper-casing both, so renaming b.xml to B.XML
        /// in the same folder counts as unchanged, while a DialogFileName outside OutputPath always
        /// counts as changed.
        /// </summary>
        public bool IsFileNameChanged => System.IO.Path.Combine(OutputPath, NewFileName).ToUpper() != DialogFileName.ToUpper();

        protected abstract void InitializeData(TestEquipmentManagmentDataFunction function, String fullPath = "");
        protected abstract void GenerateXml();
        protected abstract String GetFileName();

        /// <summary>
        /// Clearing ActivityFunction first can already empty the dialog names through its setter;
        /// they are cleared again afterwards because the setter does nothing when the function was
        /// already None. State stays at Resetting while the derived ResetInternal runs, then
        /// returns to SelectingFunction.
        /// </summary>
        public void Reset()
        {
            ActivityFunction = TestEquipmentManagmentDataFunction.None;
            State = TestEquipmentDataManagementActivityState.Resetting;
            ResetInternal();
            DialogFileName = String.Empty;
            DialogFolderName = String.Empty;
            IsEditing = false;
            State = TestEquipmentDataManagementActivityState.SelectingFunction;
        }

        protected abstract void ResetInternal();

        private void ClearDialogTextBoxes()
        {
            DialogFileName = String.Empty;
            DialogFolderName = String.Empty;
        }
    }
}
