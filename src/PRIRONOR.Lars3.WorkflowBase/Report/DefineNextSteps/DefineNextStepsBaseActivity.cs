/*
 * Drives a next-steps checklist in which the user picks one item, and each item carries a
 * NextStepResult. Item_PropertyChanged clears the previous choice and copies the newly checked
 * item's result into EnumResult. Changes to EnumResult and FinishOption both run UpdateState,
 * which moves the activity between Started and ReadyToFinish. Finish then writes report sections
 * through the customer report file handler: first the data section from
 * PerformAdditionalTaskBeforeCreatingCustomerReportEntry, then a workflow control section chosen
 * by EnumResult, and only after that raises completion. The checklist is reloaded from the
 * injected steps list on each reset.
 */
using System;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Record;
using System.ComponentModel;
using PRIRONOR.Lars3.WorkflowBase.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps
{
    public abstract class DefineNextStepsBaseActivity : ChecklistActivity
    {
        #region Variables
        /// <summary>
        /// Written only through the EnumResult setter, so every change also recomputes State.
        /// </summary>
        private NextStepResult _enumResult;

        /// <summary>
        /// Every FinishTestOption value in declaration order, including None, offered to the view
        /// as the choices for FinishOption.
        /// </summary>
        private IList<FinishTestOption> _finishOptionList = Enum.GetValues(typeof(FinishTestOption)).Cast<FinishTestOption>().ToList();

        private FinishTestOption _finishOption;
        private readonly IDefineNextStepsList _stepsList;        
        private IEnumerable<IChecklistItem> _items;
        /// <summary>
        /// The item chosen last; Item_PropertyChanged unchecks it before looking for the new
        /// selection, so the previous choice is cleared when another is made.
        /// </summary>
        private IChecklistItem _selectedOption;
        private readonly ICustomerReportFileHandler _customerReportFileHandler;
        #endregion

        #region Properties
        public override string Name
        {
            get { return WorkflowBaseText.DefineNextStepsTitle; }
        }
        public override IEnumerable<IChecklistItem> Checklist
        {
            get { return _items; }
        }
        /// <summary>
        /// The steps list builds new option objects on every read; nothing is cached here.
        /// </summary>
        public override IEnumerable<IChecklistItemOption> ChecklistOptions
        {
            get { return _stepsList.CreateOptions(); }
        }

        public IList<FinishTestOption> FinishOptionList
        {
            get { return _finishOptionList; }
        }

        public NextStepResult EnumResult
        {
            get { return _enumResult; }
            // Unlike FinishOption there is no equality check: assigning the same value still
            // raises the change and reruns UpdateState.
            private set
            {
                _enumResult = value;
                RaisePropertyChanged("EnumResult");
                UpdateState();
            }
        }
      

        public FinishTestOption FinishOption
        {
            get
            {
                return _finishOption;
            }
            set
            {
                // Repeated assignments of the current value are ignored, so UpdateState runs only
                // on a real change.
                if (value != _finishOption)
                {
                    _finishOption = value;
                    RaisePropertyChanged("FinishOption");
                    UpdateState();
                }
            }
        }
        #endregion

        /// <summary>
        /// The activity begins directly in Started, and it cannot be finished until UpdateState
        /// sees a complete choice.
        /// </summary>
        public DefineNextStepsBaseActivity(IRecordService recordService, IDefineNextStepsList defineNextStepsList, ICustomerReportFileHandler customerReportFileHandler) :
            base(ChecklistActivityState.Started, recordService)
        {            
            _stepsList = defineNextStepsList;
            _customerReportFileHandler = customerReportFileHandler;
        }

        protected override void OnReset()
        {
            // The items are reloaded before the base reset, so Checklist already reflects the
            // steps list when base.OnReset runs.
            _items = _stepsList.Checklist;
            base.OnReset();
        }

        protected override void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clear the previous choice first. Example: A is selected and the user checks B.
            // Without this step FirstOrDefault below would still return A, and B could never win.
            if (_selectedOption != null)
            {
                _selectedOption.Options.First().IsChecked = false;
            }
            // Only each item's first option counts. When none is checked, EnumResult keeps its
            // earlier value.
            var selectedOption = Checklist.FirstOrDefault(item => item.Options.First().IsChecked);
            if (selectedOption != null)
            {
                _selectedOption = selectedOption;
                // Setting EnumResult raises its change and reruns UpdateState, which is how a
                // selection makes the activity ready to finish.
                EnumResult = (selectedOption as DefineNextStepsItem).RelatedEnumResult;
            }
        }

        public override Task Finish()
        {
            // Finish is only allowed once UpdateState has reached ReadyToFinish, that is, once a complete
            // choice exists.
            if (State != ChecklistActivityState.ReadyToFinish)
            {
                throw new InvalidOperationException();
            }
            // Result, the pre-entry data section and the Finished state are all set before the
            // workflow control section is written, so the data section lands in the report file
            // first.
            Result = ExecutorResult.Passed;   
            PerformAdditionalTaskBeforeCreatingCustomerReportEntry();
            State = ChecklistActivityState.Finished;
            CreateCustomerReportEntry();
            // Completion is raised only after both sections were handed to the file handler, and
            // the returned task is already complete.
            RaiseCompleted();
            return Task.FromResult(0);
        }

        private void CreateCustomerReportEntry()
        {
            Section newSection;

            // Maps the chosen result to one workflow control section. Finish and
            // FinishWithoutMaintenance share the Stop section.
            switch (EnumResult)
            {
                case NextStepResult.Suspend:
                    newSection = new Section(TypeOfControl.WorkflowControl.ToString(),
                        TypeOfWorkflowControl.Suspend.ToString());
                    // Suspend records the local time with four fractional-second digits, using the
                    // pattern given to XmlConvert.
                    ICustomerReportItem controlTimeStampChild = new Text("TimeStamp",
                            XmlConvert.ToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ss.ffff"));
                    newSection.addChild(ref controlTimeStampChild);
                    break;

                case NextStepResult.Finish:
                case NextStepResult.FinishWithoutMaintenance:
                    newSection = new Section(TypeOfControl.WorkflowControl.ToString(),
                        TypeOfWorkflowControl.Stop.ToString());
                    // For FinishWithoutMaintenance, UpdateState does not require a finish option,
                    // so this child may carry FinishTestOption.None.
                    ICustomerReportItem controlFinishOptionChild = new Text("FinishOption", FinishOption.ToString());
                    newSection.addChild(ref controlFinishOptionChild);
                    break;

                case NextStepResult.Continue:
                    newSection = new Section(TypeOfControl.WorkflowControl.ToString(),
                        TypeOfWorkflowControl.Continue.ToString());
                    break;

                case NextStepResult.RepeatAdjustment:
                    newSection = new Section(TypeOfControl.WorkflowControl.ToString(),
                        TypeOfWorkflowControl.Repeat.ToString());
                    break;

                // Any other result writes no control section, although Finish still sets Passed
                // and raises completion.
                default:
                    return;
            }
            _customerReportFileHandler.AddDataToFile(newSection);
        }

        private void UpdateState()
        {
            // Choosing Finish without a finish option stays in Started, so the activity cannot be
            // finished before an option is selected.
            switch (EnumResult)
            {
                case NextStepResult.Suspend:
                case NextStepResult.Continue:
                case NextStepResult.RepeatAdjustment:
                    State = ChecklistActivityState.ReadyToFinish;
                    break;

                case NextStepResult.Finish:          
                    // Example: Finish is picked while FinishOption is None, giving Started.
                    // Picking another option then calls UpdateState from the FinishOption setter,
                    // giving ReadyToFinish.
                    State = (FinishOption == FinishTestOption.None) ? ChecklistActivityState.Started : ChecklistActivityState.ReadyToFinish;
                    break;
                // FinishWithoutMaintenance becomes ready at once, with no finish option needed.
                case NextStepResult.FinishWithoutMaintenance:
                    State = ChecklistActivityState.ReadyToFinish;
                    break;
                // Any other EnumResult value falls back to Started, which makes Finish throw.
                default:
                    State = ChecklistActivityState.Started;
                    break;
            }
        }

        /// <summary>
        /// Runs inside Finish, before the state becomes Finished and before the control section is
        /// written. The base writes an AsLeftFinished data control section, and an override
        /// replaces it unless the override calls the base.
        /// </summary>
        protected virtual void PerformAdditionalTaskBeforeCreatingCustomerReportEntry()
        {
            var newActualTimeSection = new Section(TypeOfControl.DataControl.ToString(),
                TypeOfDataControl.AsLeftFinished.ToString());
            _customerReportFileHandler.AddDataToFile(newActualTimeSection);
        }
    }
}
