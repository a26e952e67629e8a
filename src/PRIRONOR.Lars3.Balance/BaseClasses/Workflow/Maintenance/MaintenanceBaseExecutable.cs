using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Checklist.FinalSteps;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance
{
    /// <summary>
    /// Base of the balance maintenance: its sub-workflows cleaning and inspection, as-found tests,
    /// as-left tests and service data are shown one after the other, each once the one before can
    /// finish, followed by the optional create record chapter and the final steps. UpcomingChapters
    /// holds the names of the chapters not shown yet, in that order; each handler that shows a
    /// chapter drops the head of it. The maintenance can finish once the final steps passed.
    /// </summary>
    public abstract class MaintenanceBaseExecutable : WorkflowExecutable
    {
        protected readonly IActivityFactory _activityFactory;
        protected readonly ICleaningAndInspectionWorkflow _cleaningAndInspectionWorkflow;
        protected readonly IAsFoundTestWorkflow _asFoundTestWorkflow;
        protected readonly IAsLeftTestWorkflow _asLeftTestWorkflow;
        protected readonly IServiceDataWorkflow _serviceDataWorkflow;
        protected readonly bool _hasCreateRecordActivity;

        /// <summary>
        /// The sub-workflows whose chapters are shown and whose items they decide on.
        /// </summary>
        protected readonly List<IWorkflow> _activeSubWorkflows = new List<IWorkflow>();

        protected ActivityWorkflowItem _createCustomerReportItem;
        protected ActivityWorkflowItem _finalStepsItem;

        protected MaintenanceBaseExecutable(IRecordService recordService, IActivityFactory activityFactory,
            ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow, IAsFoundTestWorkflow asFoundTestWorkflow,
            IAsLeftTestWorkflow asLeftTestWorkflow, IServiceDataWorkflow serviceDataWorkflow, bool hasCreateRecordActivity)
            : base(recordService)
        {
            if (activityFactory == null) throw new ArgumentNullException(nameof(activityFactory));
            if (cleaningAndInspectionWorkflow == null) throw new ArgumentNullException(nameof(cleaningAndInspectionWorkflow));
            if (asFoundTestWorkflow == null) throw new ArgumentNullException(nameof(asFoundTestWorkflow));
            if (asLeftTestWorkflow == null) throw new ArgumentNullException(nameof(asLeftTestWorkflow));
            if (serviceDataWorkflow == null) throw new ArgumentNullException(nameof(serviceDataWorkflow));

            _activityFactory = activityFactory;
            _cleaningAndInspectionWorkflow = cleaningAndInspectionWorkflow;
            _asFoundTestWorkflow = asFoundTestWorkflow;
            _asLeftTestWorkflow = asLeftTestWorkflow;
            _serviceDataWorkflow = serviceDataWorkflow;
            _hasCreateRecordActivity = hasCreateRecordActivity;

            // Derived executables insert their own chapters into this list in their constructors.
            UpcomingChapters.Add(_cleaningAndInspectionWorkflow.Name);
            UpcomingChapters.Add(_asFoundTestWorkflow.Name);
            UpcomingChapters.Add(_asLeftTestWorkflow.Name);
            UpcomingChapters.Add(_serviceDataWorkflow.Name);
            if (_hasCreateRecordActivity)
            {
                UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(CreateRecordActivity));
            }
            // Empty where the device lists its own final steps activity instead of this one.
            UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity)));
        }

        public override string Name
        {
            get { return Text.MaintenanceWorkflowTitle; }
        }

        /// <summary>
        /// The names of the chapters still to come, in the order they are shown.
        /// </summary>
        public ObservableCollection<string> UpcomingChapters { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The activity of the create record chapter, shown only with hasCreateRecordActivity; the
        /// executables that pass it name their activity here.
        /// </summary>
        protected virtual Type CreateRecordActivity
        {
            get { return null; }
        }

        public override bool HasUnsavedData
        {
            get { return base.HasUnsavedData || _activeSubWorkflows.Any(workflow => workflow.HasUnsavedData); }
        }

        public override async Task InitializeAsync()
        {
            await _cleaningAndInspectionWorkflow.InitializeAsync();
            await _asFoundTestWorkflow.InitializeAsync();
            await _asLeftTestWorkflow.InitializeAsync();
            await _serviceDataWorkflow.InitializeAsync();

            _cleaningAndInspectionWorkflow.PropertyChanged += Workflow_PropertyChanged;
            _cleaningAndInspectionWorkflow.Completed += _cleaningAndInspectionWorkflow_Completed;
            _asFoundTestWorkflow.PropertyChanged += Workflow_PropertyChanged;
            _asFoundTestWorkflow.Completed += _asFoundTestWorkflow_Completed;
            _asLeftTestWorkflow.PropertyChanged += Workflow_PropertyChanged;
            _asLeftTestWorkflow.Completed += _asLeftTestWorkflow_Completed;
            _serviceDataWorkflow.PropertyChanged += Workflow_PropertyChanged;
            _serviceDataWorkflow.Completed += _serviceDataWorkflow_Completed;

            ShowChaptersOfWorkflow(_cleaningAndInspectionWorkflow);

            await base.InitializeAsync();
        }

        /// <summary>
        /// Items of an active sub-workflow are decided by it; the create record and final steps items
        /// can start while their chapter is open. Nothing starts once the maintenance can finish.
        /// </summary>
        public override bool CanStartItem(IWorkflowItem item)
        {
            if (CanFinish || !base.CanStartItem(item))
            {
                return false;
            }

            foreach (var workflow in _activeSubWorkflows)
            {
                if (workflow.Chapters.Any(chapter => chapter.Items.Contains(item)))
                {
                    return workflow.CanStartItem(item);
                }
            }

            if (item == _finalStepsItem)
            {
                return _finalStepsItem.Result != ExecutorResult.Passed;
            }

            return item == _createCustomerReportItem;
        }

        protected void CloseChaptersForWorkflow(IWorkflow workflow)
        {
            foreach (var chapter in Chapters)
            {
                if (workflow.Chapters.Contains(chapter))
                {
                    chapter.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Shows the chapters of the sub-workflow once and makes it active; its name is the head of
        /// UpcomingChapters.
        /// </summary>
        protected void ShowChaptersOfWorkflow(IWorkflow workflow)
        {
            if (_activeSubWorkflows.Contains(workflow) || workflow.Chapters.Any(chapter => Chapters.Contains(chapter)))
            {
                return;
            }

            _activeSubWorkflows.Add(workflow);
            if (UpcomingChapters.Count > 0)
            {
                UpcomingChapters.RemoveAt(0);
            }

            foreach (var chapter in workflow.Chapters)
            {
                chapter.IsOpen = true;
                Chapters.Add(chapter);
            }
        }

        /// <summary>
        /// Takes back the chapters of a sub-workflow that was shown too early (its predecessor can no
        /// longer finish) and puts its name back at the head of UpcomingChapters.
        /// </summary>
        protected void HideChaptersOfWorkflow(IWorkflow workflow)
        {
            if (!_activeSubWorkflows.Contains(workflow))
            {
                return;
            }

            // Once an item of it has a result, the chapters stay.
            if (workflow.Chapters.Any(chapter => chapter.Items.Any(item => item.Result != ExecutorResult.NoInfo)))
            {
                return;
            }

            _activeSubWorkflows.Remove(workflow);
            foreach (var chapter in workflow.Chapters)
            {
                Chapters.Remove(chapter);
            }

            UpcomingChapters.Insert(0, workflow.Name);
        }

        protected virtual void _cleaningAndInspectionWorkflow_Completed(object sender, EventArgs e)
        {
            if (_cleaningAndInspectionWorkflow.CanFinish)
            {
                ShowChaptersOfWorkflow(_asFoundTestWorkflow);
            }
            else
            {
                HideChaptersOfWorkflow(_asFoundTestWorkflow);
            }

            UpdateIsNext();
        }

        protected virtual void _asFoundTestWorkflow_Completed(object sender, EventArgs e)
        {
            if (_asFoundTestWorkflow.CanFinish)
            {
                // The as-found tests are done once the as-left tests start.
                ShowChaptersOfWorkflow(_asLeftTestWorkflow);
            }
            else
            {
                HideChaptersOfWorkflow(_asLeftTestWorkflow);
            }

            UpdateIsNext();
        }

        protected virtual void _asLeftTestWorkflow_Completed(object sender, EventArgs e)
        {
            // Cleaning and inspection cannot be repeated once the as-left tests run.
            CloseChaptersForWorkflow(_cleaningAndInspectionWorkflow);
            _activeSubWorkflows.Remove(_cleaningAndInspectionWorkflow);
            CloseChaptersForWorkflow(_asFoundTestWorkflow);
            _activeSubWorkflows.Remove(_asFoundTestWorkflow);

            if (_asLeftTestWorkflow.CanFinish)
            {
                ShowChaptersOfWorkflow(_serviceDataWorkflow);
            }
            else
            {
                HideChaptersOfWorkflow(_serviceDataWorkflow);
            }

            UpdateIsNext();
        }

        /// <summary>
        /// Once the service data is written, the as-left tests are closed (a certificate item heading
        /// them becomes final) and the create record and final steps chapters are shown.
        /// </summary>
        protected virtual void _serviceDataWorkflow_Completed(object sender, EventArgs e)
        {
            if (!_serviceDataWorkflow.CanFinish)
            {
                return;
            }

            CloseChaptersForWorkflow(_asLeftTestWorkflow);
            _activeSubWorkflows.Remove(_asLeftTestWorkflow);

            var certificateItem = _asLeftTestWorkflow.Chapters.FirstOrDefault()?.Items.FirstOrDefault() as CertificateWorkflowItem;
            if (certificateItem != null)
            {
                certificateItem.IsFinal = true;
            }

            CloseChaptersForWorkflow(_serviceDataWorkflow);
            _activeSubWorkflows.Remove(_serviceDataWorkflow);

            if (_hasCreateRecordActivity && _createCustomerReportItem == null)
            {
                var createRecordChapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(CreateRecordActivity) };
                _createCustomerReportItem = new ActivityWorkflowItem(_activityFactory, CreateRecordActivity, createRecordChapter)
                {
                    IsMandatory = false
                };
                _createCustomerReportItem.Completed += _createCustomerReport_Completed;
                createRecordChapter.AddItem(_createCustomerReportItem);
                Chapters.Add(createRecordChapter);
                UpcomingChapters.RemoveAt(0);
            }

            if (_finalStepsItem == null || !Chapters.Contains(_finalStepsItem.Chapter))
            {
                var finalStepsChapter = _finalStepsItem != null
                    ? _finalStepsItem.Chapter
                    : new Chapter { Name = _activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity)) };
                if (_finalStepsItem == null)
                {
                    _finalStepsItem = GetFinalStepsActivity(finalStepsChapter);
                    _finalStepsItem.Completed += _finalStepsActivity_Completed;
                    finalStepsChapter.AddItem(_finalStepsItem);
                }

                Chapters.Add(finalStepsChapter);
                if (UpcomingChapters.Count > 0)
                {
                    UpcomingChapters.RemoveAt(0);
                }
            }

            UpdateIsNext();
        }

        protected virtual void _createCustomerReport_Completed(object sender, EventArgs e)
        {
            if (_createCustomerReportItem.Result == ExecutorResult.Passed)
            {
                _createCustomerReportItem.Chapter.IsOpen = false;
            }

            UpdateIsNext();
        }

        /// <summary>
        /// Passed final steps end the maintenance: all chapters are closed and it can finish.
        /// </summary>
        protected virtual void _finalStepsActivity_Completed(object sender, EventArgs e)
        {
            if (_finalStepsItem.Result != ExecutorResult.Passed)
            {
                return;
            }

            foreach (var chapter in Chapters)
            {
                chapter.IsOpen = false;
            }

            _activeSubWorkflows.Clear();
            CanFinish = true;
        }

        /// <summary>
        /// The item of the final steps chapter; devices with their own final steps name theirs.
        /// </summary>
        protected virtual ActivityWorkflowItem GetFinalStepsActivity(Chapter finalSteps)
        {
            return new ActivityWorkflowItem(_activityFactory, typeof(FinalStepsActivity), finalSteps)
            {
                IsMandatory = true
            };
        }

        /// <summary>
        /// Marks the first startable item of the open chapters that is not done yet as the next one.
        /// </summary>
        protected override void UpdateIsNext()
        {
            var foundNext = false;
            foreach (var chapter in Chapters)
            {
                foreach (var item in chapter.Items)
                {
                    var isNext = !foundNext && chapter.IsOpen && item.IsMandatory && !IsDone(item.Result) && CanStartItem(item);
                    item.IsNext = isNext;
                    foundNext |= isNext;
                }
            }
        }

        /// <summary>
        /// Changes of a sub-workflow are passed on under the same name.
        /// </summary>
        protected virtual void Workflow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanFinish" || e.PropertyName == "HasUnsavedData")
            {
                RaisePropertyChanged(e.PropertyName);
            }
        }

        private static bool IsDone(ExecutorResult result)
        {
            return result == ExecutorResult.Passed || result == ExecutorResult.Failed ||
                   result == ExecutorResult.Attention || result == ExecutorResult.NotAvailable;
        }
    }
}
