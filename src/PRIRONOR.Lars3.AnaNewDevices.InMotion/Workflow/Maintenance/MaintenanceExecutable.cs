/*
 * Runs a preventive maintenance job as a chain of phases: preparation, inspection cleaning and
 * parts, define next steps, functional tests, adjustments with tests after adjustment, a second
 * define next steps, closing steps and the report. InitializeAsync builds every chapter and item
 * up front. It then either wires Completed handlers for phases still to do or, when a suspended
 * customer report holds results, rebuilds finished phases as closed chapters. Each handler reveals
 * the next phase by adding its chapters to Chapters, registering a sub-workflow in
 * ActiveSubWorkflows and popping the front of UpcomingChapters, so the queued names must stay in
 * the order the handlers fire. Both define next steps points read a Continue or Suspend choice
 * back from the customer report.
 */
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Checklist.Preparation;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Report.CreateReport;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.Properties;
using PRIRONOR.Lars3.AnaNewDevices.InMotion.CustomerReportXmlGenerators;

namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Workflow.Maintenance
{
    public class MaintenanceExecutable : InMotionBaseWorkflowExecutable
    {
        /// <summary>
        /// Its Chapters are copied into this executable's Chapters when the phase opens, and its
        /// Completed and PropertyChanged events are hooked only when no inspection results were
        /// restored.
        /// </summary>
        private readonly IInspectionCleaningAndPartsWorkflow _inspectionCleaningAndPartsWorkflow;
        /// <summary>
        /// Item and chapter of the first define next steps point; on resume past inspection the
        /// item is created with Passed already set.
        /// </summary>
        private ActivityWorkflowItem _defineNextStepsItem;
        private Chapter _defineNextStepsChapter;
        /// <summary>
        /// The second next steps point after tests after adjustment; its chapter is added when
        /// functional tests complete, or directly on resume when functional test results exist.
        /// </summary>
        private ActivityWorkflowItem _specialDefineNextStepsItem;
        private Chapter _specialDefineNextStepsChapter;
        private readonly IClosingStepsWorkflow _closingStepsWorkflow;
        /// <summary>
        /// Each results map stays null unless the suspended report held at least one entry for that
        /// phase. A non-null map marks the phase as finished, both for the sub-workflow's
        /// InitializeAsync and for the resume branches.
        /// </summary>
        private Dictionary<object, ExecutorResult> _inspectionCleaningAndPartsResults;
        private Dictionary<object, ExecutorResult> _functionalTestsResults;
        private Dictionary<object, ExecutorResult> _adjustmentsResults;
        private Dictionary<object, ExecutorResult> _testsAfterAdjustmentResults;
        private Dictionary<object, ExecutorResult> _closingStepsResults;
         /// <summary>
         /// Supplies display names and is handed to every workflow item; those names are matched by
         /// value against UpcomingChapters entries and chapter names, so repeated calls must return
         /// equal strings.
         /// </summary>
         private readonly IActivityFactory _activityFactory;

        /// <summary>
        /// Dashboard activity for the job, assigned to DashBoard near the end of InitializeAsync.
        /// </summary>
        private readonly Lars3.Activity.IActivity _preventiveMaintenanceActivity;

        public override string Name => InMotionText.PreventiveMaintenanceTitle;

        protected override TypeOfReport TypeOfReport => TypeOfReport.Maintenance;

        /// <summary>
        /// Null-checks every dependency except the two passed to the base; core, communication, DSM
        /// and ARM services are used here only to build the dashboard activity.
        /// </summary>
        public MaintenanceExecutable(IRecordService recordService, ICore core, IActivityFactory activityFactory,
            IInMotionCommunication inMotionCommunication, IDsmService dsmService, IArmService armService,
            ICustomerReportFileHandler customerReportFileHandler,
            IInspectionCleaningAndPartsWorkflow inspectionCleaningAndPartsWorkflow,
            IFunctionalTestsWorkflow functionalTestsWorkflow,
            IAdjustmentsWorkflow adjustmentsWorkflow,ITestsAfterAdjustmentWorkflow testsAfterAdjustmentWorkflow,
            IClosingStepsWorkflow closingStepsWorkflow) : base(customerReportFileHandler,recordService)
        {
            if (core == null) { throw new ArgumentNullException(nameof(core)); }
            if (activityFactory == null) { throw new ArgumentNullException(nameof(activityFactory)); }
            if (inMotionCommunication == null) { throw new ArgumentNullException(nameof(inMotionCommunication)); }
            if (dsmService == null) { throw new ArgumentNullException(nameof(dsmService)); }
            if (armService == null) throw new ArgumentNullException(nameof(armService));
            if (inspectionCleaningAndPartsWorkflow == null) { throw new ArgumentNullException(nameof(inspectionCleaningAndPartsWorkflow)); }
            if (functionalTestsWorkflow == null) { throw new ArgumentNullException(nameof(functionalTestsWorkflow)); }
            if (adjustmentsWorkflow == null) { throw new ArgumentNullException(nameof(adjustmentsWorkflow)); }
            if (testsAfterAdjustmentWorkflow == null) { throw new ArgumentNullException(nameof(testsAfterAdjustmentWorkflow)); }
            if (closingStepsWorkflow == null) throw new ArgumentNullException(nameof(closingStepsWorkflow));


            // The activity receives this before the workflow fields below are assigned, so it
            // can't rely on them while it is being constructed.
            _preventiveMaintenanceActivity = new MaintenanceActivity(this, core, inMotionCommunication, dsmService, armService);

            _activityFactory = activityFactory;
            // Chapters starts empty; InitializeAsync and the handlers only append to it, and
            // finished chapters are closed through IsOpen rather than removed.
            Chapters = new ObservableCollection<Chapter>();
            _inspectionCleaningAndPartsWorkflow = inspectionCleaningAndPartsWorkflow;
            _functionalTestsWorkflow = functionalTestsWorkflow;
            _adjustmentsWorkflow = adjustmentsWorkflow;
            _testsAfterAdjustmentWorkflow = testsAfterAdjustmentWorkflow;
            _closingStepsWorkflow = closingStepsWorkflow;
        }

        /// <summary>
        /// Must run once before the job starts: it queues the planned chapter names, opens or
        /// resumes the report file, initializes each sub-workflow with its saved results, and picks
        /// fresh or resume wiring for three groups of phases.
        /// </summary>
        public override async Task InitializeAsync()
        {

            // Eight names are queued, the define next steps name twice, and handlers pop index 0
            // as phases open. On a fresh job: preparation passing pops inspection, inspection
            // completing pops define next steps, Continue pops functional tests, functional tests
            // completing pops adjustments, tests after adjustment and the second define next
            // steps, Continue pops closing steps, and closing completing pops the report.
            UpcomingChapters.Add(_inspectionCleaningAndPartsWorkflow.Name);
            UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(DefineNextStepsActivity)));
            UpcomingChapters.Add(_functionalTestsWorkflow.Name);
            UpcomingChapters.Add(_adjustmentsWorkflow.Name);
            UpcomingChapters.Add(_testsAfterAdjustmentWorkflow.Name);
            UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(DefineNextStepsActivity)));
            UpcomingChapters.Add(_closingStepsWorkflow.Name);
            UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(PmCreateReportActivity)));

            CustomerReportFileHandler.SetActTypeOfCustomerReport(TypeOfReport);

            // A job that was not suspended gets a new report file and every results map stays
            // null; a suspended one reads its current report and restores results from it.
            if (!CustomerReportFileHandler.WasSuspended())
                CustomerReportFileHandler.CreateFile(TypeOfReport);
            else
            {
                // Count is read on each of the five maps returned, so GetMaintenanceResults must
                // return non-null maps even when a phase has no entries.
                MaintenanceResult maintenanceResult =
                    GetMaintenanceResults(CustomerReportFileHandler.GetActCustomerReport());

                // An empty map is left as null, so a phase with no recorded results is run again
                // rather than treated as finished.
                if (maintenanceResult.InspectionCleaningAndPartsResults.Count > 0)
                    _inspectionCleaningAndPartsResults = maintenanceResult.InspectionCleaningAndPartsResults;
                if (maintenanceResult.FunctionalTestsResults.Count > 0)
                    _functionalTestsResults = maintenanceResult.FunctionalTestsResults;
                if (maintenanceResult.AdjustmentsResults.Count > 0)
                    _adjustmentsResults = maintenanceResult.AdjustmentsResults;
                if (maintenanceResult.TestsAfterAdjustmentResults.Count > 0)
                    _testsAfterAdjustmentResults = maintenanceResult.TestsAfterAdjustmentResults;
                if (maintenanceResult.ClosingStepsResults.Count > 0)
                    _closingStepsResults = maintenanceResult.ClosingStepsResults;
            }

            // The preparation chapter is local; on a fresh job the preparation handler reaches it
            // only through a Chapters lookup by the item's name.
            var preparationChapter = new Chapter()
            {
                Name = _activityFactory.GetActivityDisplayName(typeof(PmPreparationActivity))
            };

            // Sub-workflows are initialized in phase order with their saved results or null,
            // before any of their Chapters are read below.
            await _inspectionCleaningAndPartsWorkflow.InitializeAsync(_inspectionCleaningAndPartsResults);

            _defineNextStepsChapter = new Chapter()
            {
                Name = _activityFactory.GetActivityDisplayName(typeof(DefineNextStepsActivity))
            };

            await _functionalTestsWorkflow.InitializeAsync(_functionalTestsResults);

            await _adjustmentsWorkflow.InitializeAsync(_adjustmentsResults);

            await _testsAfterAdjustmentWorkflow.InitializeAsync(_testsAfterAdjustmentResults);

            await _closingStepsWorkflow.InitializeAsync(_closingStepsResults);

            _specialDefineNextStepsChapter = new Chapter()
            {
                Name = _activityFactory.GetActivityDisplayName(typeof(SpecialDefineNextStepsActivity))
            };

            // Built here, but it enters Chapters only when closing steps complete or on resume
            // past closing steps.
            _createReportChapter = new Chapter()
            {
                Name = _activityFactory.GetActivityDisplayName(typeof(PmCreateReportActivity))
            };

            // Resume path: inspection was finished, so preparation and define next steps are
            // rebuilt as already Passed items with closed chapters, and their Completed handlers
            // are not attached. Functional tests become the active phase.
            if (_inspectionCleaningAndPartsResults != null)
            {
                _preparationItem = new CertificateActivityWorkflowItem(_activityFactory, typeof(PmPreparationActivity),
                    preparationChapter, ExecutorResult.Passed) { IsMandatory = true };
                preparationChapter.AddItem(_preparationItem);
                Chapters.Add(preparationChapter);
                _preparationItem.Chapter.IsOpen = false;

                ActiveSubWorkflows.Add(_inspectionCleaningAndPartsWorkflow);
                // The inspection name is removed by value rather than popped, because the handlers
                // that would pop it are not attached on this path.
                UpcomingChapters.Remove(_inspectionCleaningAndPartsWorkflow.Name);

                foreach (var chapter in _inspectionCleaningAndPartsWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }

                // The inspection workflow is in ActiveSubWorkflows only long enough to close its
                // chapters, mirroring what the define next steps handler does on a live run.
                CloseChaptersForWorkflow(_inspectionCleaningAndPartsWorkflow);
                ActiveSubWorkflows.Remove(_inspectionCleaningAndPartsWorkflow);

                _defineNextStepsItem = new CertificateActivityWorkflowItem(_activityFactory, typeof(DefineNextStepsActivity), _defineNextStepsChapter, ExecutorResult.Passed) { IsMandatory = true };
                _defineNextStepsChapter.AddItem(_defineNextStepsItem);

                // Remove takes out the first of the two define next steps names, leaving the
                // second one queued.
                UpcomingChapters.Remove(_activityFactory.GetActivityDisplayName(typeof(DefineNextStepsActivity)));
                Chapters.Add(_defineNextStepsChapter);
                _defineNextStepsItem.Chapter.IsOpen = false;

                // Functional test handlers are not attached here; the else branch of the next
                // check attaches them when no functional test results exist.
                ActiveSubWorkflows.Add(_functionalTestsWorkflow);
                UpcomingChapters.Remove(_functionalTestsWorkflow.Name);

                foreach (var chapter in _functionalTestsWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }
            }
            else
            {
                _preparationItem = new ActivityWorkflowItem(_activityFactory, typeof(PmPreparationActivity),preparationChapter) { IsMandatory = true };
                _preparationItem.Completed += _preparationActivity_Completed;
                preparationChapter.AddItem(_preparationItem);
                Chapters.Add(preparationChapter);

                _inspectionCleaningAndPartsWorkflow.PropertyChanged += Workflow_PropertyChanged;
                _inspectionCleaningAndPartsWorkflow.Completed += _inspectionCleaningAndPartsWorkflow_Completed;


                _defineNextStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(DefineNextStepsActivity), _defineNextStepsChapter) { IsMandatory = true };
                _defineNextStepsItem.Completed += _defineNextStepsActivity_Completed;
                _defineNextStepsChapter.AddItem(_defineNextStepsItem);
            }

            // Functional test results mean adjustments, tests after adjustment and the second next
            // steps point are treated as done: their chapters are added closed and closing steps
            // become the active phase.
            if (_functionalTestsResults != null)
            {
                CloseChaptersForWorkflow(_functionalTestsWorkflow);
                ActiveSubWorkflows.Remove(_functionalTestsWorkflow);

                ActiveSubWorkflows.Add(_adjustmentsWorkflow);
                UpcomingChapters.Remove(_adjustmentsWorkflow.Name);

                foreach (var chapter in _adjustmentsWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }

                CloseChaptersForWorkflow(_adjustmentsWorkflow);
                ActiveSubWorkflows.Remove(_adjustmentsWorkflow);

                ActiveSubWorkflows.Add(_testsAfterAdjustmentWorkflow);
                UpcomingChapters.Remove(_testsAfterAdjustmentWorkflow.Name);

                foreach (var chapter in _testsAfterAdjustmentWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }

                CloseChaptersForWorkflow(_testsAfterAdjustmentWorkflow);
                ActiveSubWorkflows.Remove(_testsAfterAdjustmentWorkflow);

                // Created with Passed set and with no Completed handler, so resume does not read
                // the Continue or Suspend choice again.
                _specialDefineNextStepsItem = new CertificateActivityWorkflowItem(_activityFactory, typeof(SpecialDefineNextStepsActivity), _specialDefineNextStepsChapter, ExecutorResult.Passed) { IsMandatory = true };
                _specialDefineNextStepsChapter.AddItem(_specialDefineNextStepsItem);

                UpcomingChapters.Remove(_activityFactory.GetActivityDisplayName(typeof(SpecialDefineNextStepsActivity)));
                Chapters.Add(_specialDefineNextStepsChapter);
                _specialDefineNextStepsItem.Chapter.IsOpen = false;

                // Closing steps become active; their handlers are attached below only when no
                // closing step results exist.
                ActiveSubWorkflows.Add(_closingStepsWorkflow);
                UpcomingChapters.Remove(_closingStepsWorkflow.Name);

                foreach (var chapter in _closingStepsWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }
            }
            else
            {
                // Fresh wiring for the middle phases; PropertyChanged on each goes to the shared
                // Workflow_PropertyChanged handler.
                _functionalTestsWorkflow.PropertyChanged += Workflow_PropertyChanged;
                _functionalTestsWorkflow.Completed += _functionalTestsWorkflow_Completed;

                _adjustmentsWorkflow.PropertyChanged += Workflow_PropertyChanged;
                _adjustmentsWorkflow.Completed += _adjustmentsWorkflow_Completed;

                _testsAfterAdjustmentWorkflow.PropertyChanged += Workflow_PropertyChanged;
                _testsAfterAdjustmentWorkflow.Completed += _testsAfterAdjustmentWorkflow_Completed;

                _specialDefineNextStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(SpecialDefineNextStepsActivity), _specialDefineNextStepsChapter) { IsMandatory = true };
                _specialDefineNextStepsItem.Completed += _specialDefineNextStepsActivity_Completed;
                _specialDefineNextStepsChapter.AddItem(_specialDefineNextStepsItem);
            }

            // Closing step results leave only the report: closing chapters are closed and the
            // report chapter is added at once.
            if (_closingStepsResults != null)
            {
                CloseChaptersForWorkflow(_closingStepsWorkflow);
                ActiveSubWorkflows.Remove(_closingStepsWorkflow);

                // Pops whatever entry is at the front of the queue after the removals above,
                // instead of removing the report name by value.
                UpcomingChapters.RemoveAt(0);
                Chapters.Add(_createReportChapter);
            }
            else
            {
                _closingStepsWorkflow.PropertyChanged += Workflow_PropertyChanged;
                _closingStepsWorkflow.Completed += _closingStepsWorkflow_Completed;
            }

            // Created fresh with its handler on every path, so a job resumed past closing steps
            // still has to complete the report step.
            _createReportItem = new ActivityWorkflowItem(_activityFactory, typeof(PmCreateReportActivity), _createReportChapter) { IsMandatory = true };
            _createReportItem.Completed += _createReportActivity_Completed;
            _createReportChapter.AddItem(_createReportItem);

            DashBoard = _preventiveMaintenanceActivity;

            // Base initialization runs last, once Chapters, UpcomingChapters and
            // ActiveSubWorkflows hold the fresh or resumed state.
            await base.InitializeAsync();
        }

        /// <summary>
        /// This handler runs on every completion but acts only on Passed. On any other result it
        /// stays subscribed, so the step can be repeated.
        /// </summary>
        private void _preparationActivity_Completed(object sender, EventArgs e)
        {
            if (_preparationItem.Result == ExecutorResult.Passed)
            {
                // First throws if no chapter has the item's name; the null-conditional lets null
                // entries in Chapters be skipped.
                Chapters.First(x => x?.Name == _preparationItem.Name).IsOpen = false;

                ActiveSubWorkflows.Add(_inspectionCleaningAndPartsWorkflow);
                // Pops the inspection name, the front of the queue on a fresh job.
                UpcomingChapters.RemoveAt(0);

                foreach (var chapter in _inspectionCleaningAndPartsWorkflow.Chapters)
                {
                    Chapters.Add(chapter);
                }
                // Detaching here keeps a later Passed completion from adding the inspection
                // chapters a second time.
                _preparationItem.Completed -= _preparationActivity_Completed;
            }
        }

        private void _inspectionCleaningAndPartsWorkflow_Completed(object sender, EventArgs e)
        {
            // Inspection completion only reveals the define next steps chapter; inspection
            // chapters stay open and the workflow stays active until define next steps passes.
            UpcomingChapters.RemoveAt(0);
            Chapters.Add(_defineNextStepsChapter);
            // Detached after the first completion so the define next steps chapter is added once.
            _inspectionCleaningAndPartsWorkflow.Completed -= _inspectionCleaningAndPartsWorkflow_Completed;
        }

        /// <summary>
        /// The next steps chosen are read back from the customer report, so the activity must have
        /// saved them there before completing. Continue goes on to functional tests. Suspend keeps the
        /// job suspended and allows it to end early. Any other value leaves the job without a next
        /// chapter.
        /// </summary>
        private void _defineNextStepsActivity_Completed(object sender, EventArgs e)
        {
            if (_defineNextStepsItem.Result == ExecutorResult.Passed)
            {
                // Inspection is closed here rather than in its own Completed handler, so its
                // chapters remain open until next steps are chosen.
                CloseChaptersForWorkflow(_inspectionCleaningAndPartsWorkflow);
                ActiveSubWorkflows.Remove(_inspectionCleaningAndPartsWorkflow);

                Chapters.First(x => x?.Name == _defineNextStepsItem.Name).IsOpen = false;

                // Each call wraps the current report in a new InMotionMaintenanceReport, so the
                // choice reflects what the activity last saved.
                var workflowControl =
                    GetWorkflowControl(CustomerReportFileHandler.GetActCustomerReport());

                // Only Continue pops the queue and opens functional tests; Suspend leaves the
                // queue and active workflows as they are.
                switch (workflowControl)
                {
                    case TypeOfWorkflowControl.Continue:
                        ActiveSubWorkflows.Add(_functionalTestsWorkflow);
                        UpcomingChapters.RemoveAt(0);
                        foreach (var chapter in _functionalTestsWorkflow.Chapters)
                        {
                            Chapters.Add(chapter);
                        }
                        break;
                    case TypeOfWorkflowControl.Suspend:
                        IsSuspended = true;
                        CanFinish = true;
                        break;
                }

                // Detached inside the Passed block, so a result other than Passed leaves the step
                // able to run again.
                _defineNextStepsItem.Completed -= _defineNextStepsActivity_Completed;
            }
        }

        /// <summary>
        /// Both helpers wrap the report in a fresh InMotionMaintenanceReport and return a single
        /// reading; nothing is kept between calls.
        /// </summary>
        private MaintenanceResult GetMaintenanceResults(ICustomerReport customerReport)
        {

            InMotionMaintenanceReport inMotionMaintenanceReport = new InMotionMaintenanceReport(customerReport);
            return inMotionMaintenanceReport.GetMaintenanceResults();
        }

        private TypeOfWorkflowControl GetWorkflowControl(ICustomerReport customerReport)
        {
            InMotionMaintenanceReport inMotionMaintenanceReport = new InMotionMaintenanceReport(customerReport);
            return inMotionMaintenanceReport.GetWorkflowControl();
        }

        /// <summary>
        /// Adjustments and tests after adjustment open at the same moment together with the second
        /// next steps chapter, while functional tests stay active until a later handler closes
        /// them.
        /// </summary>
        private void _functionalTestsWorkflow_Completed(object sender, EventArgs e)
        {
            ActiveSubWorkflows.Add(_adjustmentsWorkflow);
            UpcomingChapters.RemoveAt(0);
            foreach (var chapter in _adjustmentsWorkflow.Chapters)
            {
                Chapters.Add(chapter);
            }

            ActiveSubWorkflows.Add(_testsAfterAdjustmentWorkflow);
            UpcomingChapters.RemoveAt(0);
            foreach (var chapter in _testsAfterAdjustmentWorkflow.Chapters)
            {
                Chapters.Add(chapter);
            }
            // Third pop takes the second define next steps name queued in InitializeAsync.
            UpcomingChapters.RemoveAt(0);
            Chapters.Add(_specialDefineNextStepsChapter);

            // Detached so a repeated completion can't add the middle chapters twice or pop extra
            // queue entries.
            _functionalTestsWorkflow.Completed -= _functionalTestsWorkflow_Completed;
        }

        private void _adjustmentsWorkflow_Completed(object sender, EventArgs e)
        {
            // Whichever of adjustments or tests after adjustment completes first closes functional
            // tests; the other handler and the second next steps handler repeat the same close and
            // remove.
            CloseChaptersForWorkflow(_functionalTestsWorkflow);
            ActiveSubWorkflows.Remove(_functionalTestsWorkflow);

            _adjustmentsWorkflow.Completed -= _adjustmentsWorkflow_Completed;
        }

        private void _testsAfterAdjustmentWorkflow_Completed(object sender, EventArgs e)
        {
            CloseChaptersForWorkflow(_functionalTestsWorkflow);
            ActiveSubWorkflows.Remove(_functionalTestsWorkflow);

            _testsAfterAdjustmentWorkflow.Completed -= _testsAfterAdjustmentWorkflow_Completed;
        }

        private void _specialDefineNextStepsActivity_Completed(object sender, EventArgs e)
        {
            // Passed closes all three middle phases at once, since no earlier handler closes
            // adjustments or tests after adjustment.
            if (_specialDefineNextStepsItem.Result == ExecutorResult.Passed)
            {
                CloseChaptersForWorkflow(_functionalTestsWorkflow);
                ActiveSubWorkflows.Remove(_functionalTestsWorkflow);

                CloseChaptersForWorkflow(_adjustmentsWorkflow);
                ActiveSubWorkflows.Remove(_adjustmentsWorkflow);

                CloseChaptersForWorkflow(_testsAfterAdjustmentWorkflow);
                ActiveSubWorkflows.Remove(_testsAfterAdjustmentWorkflow);

                // Last rather than First, so if the two next steps chapters share a name the newer
                // one is the one closed.
                Chapters.Last(x => x?.Name == _specialDefineNextStepsItem.Name).IsOpen = false;

                // The same Continue and Suspend rule as the first define next steps, read from the
                // current customer report.
                var workflowControl =
                    GetWorkflowControl(CustomerReportFileHandler.GetActCustomerReport());

                switch (workflowControl)
                {
                    case TypeOfWorkflowControl.Continue:
                        ActiveSubWorkflows.Add(_closingStepsWorkflow);
                        UpcomingChapters.RemoveAt(0);
                        foreach (var chapter in _closingStepsWorkflow.Chapters)
                        {
                            Chapters.Add(chapter);
                        }
                        break;
                    case TypeOfWorkflowControl.Suspend:
                        IsSuspended = true;
                        CanFinish = true;
                        break;
                }

                // Detached only after Passed, so a result other than Passed lets the second next
                // steps step run again.
                _specialDefineNextStepsItem.Completed -= _specialDefineNextStepsActivity_Completed;
            }
        }

        private void _closingStepsWorkflow_Completed(object sender, EventArgs e)
        {
            // Pops the report name, the last queued entry on a fresh job.
            UpcomingChapters.RemoveAt(0);
            Chapters.Add(_createReportChapter);
            _closingStepsWorkflow.Completed -= _closingStepsWorkflow_Completed;
        }
        /// <summary>
        /// A failed report (written as suspended) and a passed one both close the job. A passed
        /// report clears IsSuspended; a failed one sets it, so its report file is kept and the job
        /// resumes at its report while still letting it finish.
        /// </summary>
        private void _createReportActivity_Completed(object sender, EventArgs e)
        {
            // Only Failed and Passed end the job; any other result leaves this handler attached so
            // the report step can run again.
            if ((_createReportItem.Result == ExecutorResult.Failed || _createReportItem.Result == ExecutorResult.Passed))
            {
                CloseChaptersForWorkflow(_closingStepsWorkflow);
                ActiveSubWorkflows.Remove(_closingStepsWorkflow);

                // First finds the report chapter by the item's name and throws if none matches.
                Chapters.First(x => x?.Name == _createReportItem.Name).IsOpen = false;

                _createReportItem.Completed -= _createReportActivity_Completed;

                IsSuspended = _createReportItem.Result != ExecutorResult.Passed;

                // Set on both outcomes; the two next steps handlers set it as well, but only on
                // Suspend.
                CanFinish = true;
            }

        }
    }
}
