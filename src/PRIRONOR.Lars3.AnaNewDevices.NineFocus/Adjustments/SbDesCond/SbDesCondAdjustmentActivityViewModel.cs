/*
 * Binds the adjustment activity to the view through the module list, selection, running flag,
 * instruction text and commands. Every PropertyChanged from the activity and every
 * validation-error change re-queries both commands and refreshes Instruction. The start command
 * forwards to the activity and then locks module selection, and LinkCommand opens a document by a
 * fixed key.
 */
using System;
using PRIRONOR.Lars3.Activity.Checklist;
using Prism.Commands;
using System.ComponentModel;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using PRIRONOR.Lars3.Balance.Properties;
using Image = System.Drawing.Image;
using PRIRONOR.Lars3.Activity;


namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.SbDesCond
{
   public class SbDesCondAdjustmentActivityViewModel : ChecklistActivityViewModel
    {

        private readonly SbDesCondAdjustmentActivity _activity;
        public DelegateCommand LinkCommand { get; }
        private readonly IMediaManager _mediaManager;
        /// <summary>
        /// Set to false after the first job returns, which removes the module-selection prompt from
        /// Instruction.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        #region GlobalProperties

        private bool NeedsDeviceGuiAttention => _activity.NeedsDeviceGuiAttention;

        #endregion

        #region CommandMethods

        public DelegateCommand RunSbDesCondNtc30KΩAdjustmentAsyncCommand { get; }

        public ObservableCollection<string> ModuleList => _activity.ModuleList;

        /// <summary>
        /// Stored through the base class property store, which is registered against the activity's
        /// SelectedModuleIndex in the constructor.
        /// </summary>
        public int SelectedModuleIndex
        {
            get => GetProperty<int>();
            set
            {
                SetProperty(value);
                RaisePropertyChanged(nameof(SelectedModuleIndex));
            }
        }

        public bool TestIsRunning => _activity.TestIsRunning;
      

        #endregion

       

        #region Methods

        public SbDesCondAdjustmentActivityViewModel(SbDesCondAdjustmentActivity activity, IMediaManager mediaManager) : base(activity)
        {
            _activity = activity;
            _mediaManager = mediaManager;

            //command methods
            RunSbDesCondNtc30KΩAdjustmentAsyncCommand = new DelegateCommand(async () => { await StartAdjustmentJob(NineFocusTest.SbDesCondNtc30kAdjustment); }, CanDo);

            // Properties
            RegisterProperty<int>(_activity, nameof(_activity.SelectedModuleIndex));

           
            LinkCommand = new DelegateCommand(Link);

            // event handler
            _activity.PropertyChanged += ActivityOnPropertyChanged;
            ErrorsChanged += SbDesCondAdjustmentActivityViewModel_ErrorChanged;
        }

        private void SbDesCondAdjustmentActivityViewModel_ErrorChanged(object sender, DataErrorsChangedEventArgs e)
        {
            ProceedCommand.RaiseCanExecuteChanged();
            RunSbDesCondNtc30KΩAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
        }


        private void ActivityOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunSbDesCondNtc30KΩAdjustmentAsyncCommand.RaiseCanExecuteChanged();
            ProceedCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(nameof(Instruction));
            RaisePropertyChanged(nameof(SelectedModuleIndex));

        }

        /// <summary>
        /// AreAllMandatoryTestsDone is always true, so this reduces to not running and no errors.
        /// </summary>
        public override bool CanProceed() => _activity.AreAllMandatoryTestsDone() && !TestIsRunning && !HasErrors;


        public override Instruction Instruction
        {
            get
            {
                // A running test takes priority over the activity state, and
                // NeedsDeviceGuiAttention chooses between the adjust prompt and the waiting text.
                if (_activity.TestIsRunning)
                {
                    if (NeedsDeviceGuiAttention)
                        return new Instruction(NineFocusText.CheckAndAdjustInstruction, " ");
                    return new Instruction(NineFocusText.TestIsRunningWaitingForTheResult + "\r\n\r\n");
                }
                switch (_activity.State)
                {
                    case ChecklistActivityState.ReadyToFinish:
                    case ChecklistActivityState.Started:
                    case ChecklistActivityState.AwaitingStart:
                    {
                        // With two modules before the first job, the selection prompt shows; after
                        // a job, or with one module, the plain adjustment prompt shows.
                        if (ModuleList.Count > 1 && IsSelectable)
                            return new Instruction(NineFocusText.ClickTheWithSelectionButton, Text.ClickFinishInstruction);
                        return new Instruction(NineFocusText.ClickTheAdjustmentButtons, Text.ClickFinishInstruction);
                    }
                    default:
                        // Any other activity state throws from the getter.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        private void Link()
        {
            _mediaManager.OpenDocument("CleaningSopDocumentNumber");
        }
        



        bool CanDo() => (!TestIsRunning && !HasErrors);



        /// <summary>
        /// Exceptions are swallowed, and IsSelectable is cleared only when the activity call
        /// returns normally.
        /// </summary>
        async Task StartAdjustmentJob(NineFocusTest test)
        {
            try
            {
                await _activity.StartAdjustmentJob(test);
                ProceedCommand.RaiseCanExecuteChanged();
                IsSelectable = false;
                RaisePropertyChanged(nameof(IsSelectable));
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// Uses the same document key as Link, so the link shows only when that document can be
        /// opened.
        /// </summary>
        public bool HasLink => _mediaManager.IsDocumentAvailable("CleaningSopDocumentNumber");
        #endregion
    }
}
