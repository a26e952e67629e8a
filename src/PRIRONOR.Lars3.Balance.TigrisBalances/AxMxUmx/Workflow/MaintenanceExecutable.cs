/*
 * Extends the base maintenance flow with an optional load-min-weigh chapter and a mandatory
 * final-steps chapter, and places them according to whether the balance is an approved model.
 * InitializeAsync asks the balance once and stores the answer. Every completion handler below
 * branches on that answer, so InitializeAsync must run before any sub-workflow completes, or the
 * non-approved path is taken. Pending chapter names sit in UpcomingChapters and are moved into
 * Chapters when the step before them finishes: the as-left test for approved models, service data
 * otherwise. The handlers also close finished chapters, mark the as-left certificate final and
 * open final steps.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Checklist.FinalSteps;
using PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Balance.Properties;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow
{
    public class MaintenanceExecutable : MaintenanceBaseExecutable
    {
        private readonly IBalance _balance;

        private readonly ActivityWorkflowItem _loadMinWeighWorkflowItem;
        private readonly Chapter _loadMinWeighChapter;
        private Chapter _finalStepsChapter;

        /// <summary>
        /// Set only in InitializeAsync and false until then, which selects the non-approved path in
        /// every handler.
        /// </summary>
        private bool _isBalanceApproved;

        public MaintenanceExecutable(IRecordService recordService, IActivityFactory activityFactory, ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow, IAsFoundTestWorkflow asFoundTestWorkflow, IAsLeftTestWorkflow asLeftTestWorkflow, IServiceDataWorkflow serviceDataWorkflow, ICore core, IDsmService dsmService, IMediaManager mediaManager, IBalance balance, bool hasCreateRecordActivity = false) : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, hasCreateRecordActivity)
        {
            if (balance == null)
            {
                throw new ArgumentNullException(nameof(balance));
            }

            // Initializing
            _balance = balance;

            _loadMinWeighChapter = new Chapter
            {
                Name = activityFactory.GetActivityDisplayName(typeof(LoadMinWeighActivity))
            };

            // Optional item: the step can also be finished as not available, i.e. skipped (see CanStartItem).
            _loadMinWeighWorkflowItem = new ActivityWorkflowItem(activityFactory, typeof(LoadMinWeighActivity), _loadMinWeighChapter)
            {
                IsMandatory = false
            };

            _loadMinWeighChapter.AddItem(_loadMinWeighWorkflowItem);

            _loadMinWeighWorkflowItem.Completed += LoadMinWeighWorkflowItem_Completed;

            _finalStepsChapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity))};
            _finalStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(FinalStepsActivity), _finalStepsChapter)
            {
                IsMandatory = true
            };
            _finalStepsItem.Completed += _finalStepsActivity_Completed;
            _finalStepsChapter.AddItem(_finalStepsItem);

            // Every change to Chapters, including the insertions and removals the handlers below
            // make, reruns Chapters_CollectionChanged.
            Chapters.CollectionChanged += Chapters_CollectionChanged;

            DashBoard = new MaintenanceActivity(this, core, dsmService, mediaManager, balance);
        }

        /// <summary>
        /// Closes the first service-data chapter whenever Chapters changes while a chapter named
        /// Text.FinalStepsTitle is present, so that chapter stays closed after final steps appears.
        /// If the service-data chapter is not in Chapters, IndexOf gives -1 and nothing is closed.
        /// </summary>
        private void Chapters_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Chapters.FirstOrDefault(x => x.Name == Text.FinalStepsTitle) != null)
            {               
                var serviceDataChapterIndex = Chapters.IndexOf(_serviceDataWorkflow.Chapters.First());
                if (serviceDataChapterIndex != -1)
                {
                    Chapters[serviceDataChapterIndex].IsOpen = false;
                }
            }           
        }

        /// <summary>
        /// Its token goes only to the approval query in InitializeAsync.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// Rewrites the pending list built by the base class. For example, for an approved model,
        /// upcoming [X, AsLeft, ServiceData, FinalSteps] loses ServiceData. AsLeft is then at index
        /// 1, so the load-min-weigh name goes to index 2, giving [X, AsLeft, LoadMinWeigh,
        /// FinalSteps]. A non-approved model instead gets the name right after ServiceData.
        /// </summary>
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // A trailing empty entry is replaced by the final-steps display name, so later
            // handlers can match that name at the head of the list.
            if (string.IsNullOrEmpty(UpcomingChapters.Last()))
            {
                UpcomingChapters.Remove("");
                UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity)));
            }
            _isBalanceApproved = await _balance.IsApprovedModel(CancellationTokenSource.Token);

            if (_isBalanceApproved)
            {
                UpcomingChapters.Remove(_serviceDataWorkflow.Name);
                var asLeftTestIndex = UpcomingChapters.IndexOf(_asLeftTestWorkflow.Name);
                // If the as-left name is missing, IndexOf gives -1 and the load-min-weigh name is
                // inserted at the front; the same holds for the service-data name below.
                UpcomingChapters.Insert(asLeftTestIndex + 1, _loadMinWeighWorkflowItem.Name);
            }
            else
            {
                var serviceDataIndex = UpcomingChapters.IndexOf(_serviceDataWorkflow.Name);
                UpcomingChapters.Insert(serviceDataIndex + 1, _loadMinWeighWorkflowItem.Name);
            }
        }

        /// <summary>
        /// For approved models, the as-left test, not service data, controls load-min-weigh and
        /// final steps; non-approved models keep the base behaviour.
        /// </summary>
        protected override void _asLeftTestWorkflow_Completed(object sender, EventArgs e)
        {
            if (!_isBalanceApproved)
            {
                base._asLeftTestWorkflow_Completed(sender, e);
            }
            else
            {
                CloseChaptersForWorkflow(_cleaningAndInspectionWorkflow);
                _activeSubWorkflows.Remove(_cleaningAndInspectionWorkflow);

                if (_asLeftTestWorkflow.CanFinish)
                {
                    if (!Chapters.Contains(_loadMinWeighChapter))
                    {
                        // Drops the head pending name before the chapter is inserted, expecting
                        // that name to be load-min-weigh's.
                        UpcomingChapters.RemoveAt(0);
                        var asLeftTestChapterIndex = Chapters.IndexOf(_asLeftTestWorkflow.Chapters.First());
                        Chapters.Insert(asLeftTestChapterIndex + 1, _loadMinWeighWorkflowItem.Chapter);
                    }

                    if (!Chapters.Contains(_finalStepsChapter))
                    {
                        // Appending raises Chapters_CollectionChanged, which may close the
                        // service-data chapter.
                        Chapters.Add(_finalStepsChapter);

                        if (UpcomingChapters[0] == _finalStepsChapter.Name)
                        {
                            UpcomingChapters.RemoveAt(0);
                        }
                    }
                }
                else if (!_asLeftTestWorkflow.CanFinish)
                {
                    // When the as-left test can no longer finish, both later chapters are
                    // withdrawn and their names pushed back to the front. Final steps is inserted
                    // first so load-min-weigh ends up ahead of it: [Y] becomes [LoadMinWeigh,
                    // FinalSteps, Y].
                    if (Chapters.Contains(_finalStepsChapter))
                    {
                        Chapters.Remove(_finalStepsChapter);
                        UpcomingChapters.Insert(0, _finalStepsChapter.Name);
                    }

                    if (Chapters.Contains(_loadMinWeighChapter))
                    {
                        Chapters.Remove(_loadMinWeighChapter);
                        UpcomingChapters.Insert(0, _loadMinWeighChapter.Name);
                    }
                }

                UpdateIsNext();
            }
        }

        /// <summary>
        /// Acts only when service data can finish. It then closes the as-left test and drops it
        /// from the active sub-workflows, marks its certificate item final, and closes the last
        /// chapter. Load-min-weigh is then placed right after the service-data chapter and final
        /// steps at the end. Nothing is withdrawn when service data cannot finish.
        /// </summary>
        protected override void _serviceDataWorkflow_Completed(object sender, EventArgs e)
        {
            if (_serviceDataWorkflow.CanFinish)
            {
                CloseChaptersForWorkflow(_asLeftTestWorkflow);
                _activeSubWorkflows.Remove(_asLeftTestWorkflow);

                // Only the first item of the first as-left chapter is checked; if it is not a
                // CertificateWorkflowItem, nothing is marked final.
                var certificateWorkflowItem = _asLeftTestWorkflow.Chapters.First().Items.First() as CertificateWorkflowItem;

                if (certificateWorkflowItem != null)
                {
                    certificateWorkflowItem.IsFinal = true;
                }

                // Closes whichever chapter is last at this moment, before load-min-weigh and final
                // steps are added behind it.
                Chapters[Chapters.Count - 1].IsOpen = false;

                _activeSubWorkflows.Remove(_serviceDataWorkflow);

                if (!Chapters.Contains(_loadMinWeighWorkflowItem.Chapter))
                {
                    UpcomingChapters.RemoveAt(0);
                    var serviceDataChapterIndex = Chapters.IndexOf(_serviceDataWorkflow.Chapters.First());
                    Chapters.Insert(serviceDataChapterIndex + 1, _loadMinWeighWorkflowItem.Chapter);
                }

                if (!Chapters.Contains(_finalStepsChapter))
                {
                    Chapters.Add(_finalStepsChapter);

                    // The Any check keeps an empty pending list from being indexed.
                    if (UpcomingChapters.Any() && UpcomingChapters[0] == _finalStepsChapter.Name)
                    {
                        UpcomingChapters.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on each completion of load-min-weigh, and only a pass closes its chapter. The later
        /// steps do not look at the result, so for an approved model a skipped run also closes the
        /// as-left test and brings in the report and final-steps chapters. Non-approved models stop
        /// after the pass check, since for them _serviceDataWorkflow_Completed adds final steps.
        /// </summary>
        private void LoadMinWeighWorkflowItem_Completed(object sender, EventArgs e)
        {
            // Close chapters of LoadMinWeigh
            if (_loadMinWeighWorkflowItem != null && _loadMinWeighWorkflowItem.Result == ExecutorResult.Passed)
            {
                Chapters.First(X => X?.Name == _loadMinWeighWorkflowItem.Name).IsOpen = false;
            }

            if (!_isBalanceApproved)
            {
                return;
            }

            CloseChaptersForWorkflow(_asLeftTestWorkflow);
            _activeSubWorkflows.Remove(_asLeftTestWorkflow);

            var certificateWorkflowItem = _asLeftTestWorkflow.Chapters.First().Items.First() as CertificateWorkflowItem;

            if (certificateWorkflowItem != null)
            {
                certificateWorkflowItem.IsFinal = true;
            }

            // Built only when the create-record option is set and no chapter with its display name
            // exists yet, so repeated completions never add it twice.
            if (_hasCreateRecordActivity && !Chapters.Any(x => x?.Name == _activityFactory.GetActivityDisplayName(CreateRecordActivity)))
            {
                // The report chapter is built on the first completion of load-min-weigh.
                var createCustomerReportChapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(CreateRecordActivity) };
                _createCustomerReportItem = new ActivityWorkflowItem(_activityFactory, CreateRecordActivity, createCustomerReportChapter)
                {
                    IsMandatory = false
                };
                _createCustomerReportItem.Completed += _createCustomerReport_Completed;
                createCustomerReportChapter.AddItem(_createCustomerReportItem);
                // The report chapter is appended before final steps, so final steps stays last.
                Chapters.Add(createCustomerReportChapter);

                if (!Chapters.Contains(_finalStepsChapter))
                {
                    Chapters.Add(_finalStepsChapter);

                    if (UpcomingChapters[0] == _finalStepsChapter.Name)
                    {
                        UpcomingChapters.RemoveAt(0);
                    }
                }

                // A second head entry is then dropped, so this branch can take two names off the
                // pending list.
                UpcomingChapters.RemoveAt(0);
            }
            else if (!Chapters.Contains(_finalStepsChapter))
            {
                Chapters.Add(_finalStepsChapter);

                if (UpcomingChapters[0] == _finalStepsChapter.Name)
                {
                    UpcomingChapters.RemoveAt(0);
                }
            }

            // Final steps is opened only after any report chapter was added; IndexOf gives -1 only
            // if it was never added.
            int chapterIndex = Chapters.IndexOf(_finalStepsChapter);
            if (chapterIndex != -1)
            {
                Chapters[chapterIndex].IsOpen = true;
            }
        }

        /// <summary>
        /// Base handling runs first. A passed final-steps item then also closes the load-min-weigh
        /// chapter, which must be in Chapters by name at that point.
        /// </summary>
        protected override void _finalStepsActivity_Completed(object sender, EventArgs e)
        {
            base._finalStepsActivity_Completed(sender, e);

            if (_finalStepsItem.Result == ExecutorResult.Passed)
            {
                Chapters.First(X => X?.Name == _loadMinWeighWorkflowItem.Name).IsOpen = false;
            }
        }

        public override bool CanStartItem(IWorkflowItem item)
        {
            // While load-min-weigh is neither passed nor skipped (not available), it can start only as long as the
            // whole maintenance cannot finish yet. After that the base rules apply.
            if ((_loadMinWeighWorkflowItem != null) &&
                (_loadMinWeighWorkflowItem.Name == item.Name) &&
                (_loadMinWeighWorkflowItem.Result != ExecutorResult.Passed) &&
                (_loadMinWeighWorkflowItem.Result != ExecutorResult.NotAvailable))
            {
                // With CanFinish false, a failed or unfinished run may start again; once CanFinish
                // is true, it is refused.
                if (CanFinish)
                {
                    return false;
                }
                return true;
            }
            else
            {
                // Other items, and load-min-weigh once passed or skipped, fall through to the base
                // rules.
                return base.CanStartItem(item);
            }
        }
    }
}
