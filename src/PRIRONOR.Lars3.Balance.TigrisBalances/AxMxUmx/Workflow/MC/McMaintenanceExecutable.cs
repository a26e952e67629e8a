/*
 * Runs the maintenance workflow for an MC balance on top of the shared maintenance base. The
 * constructor builds a mandatory final-steps chapter. InitializeAsync then fixes the list of
 * upcoming chapters and asks the balance whether it is an approved model. For approved models, the
 * service-data chapter is dropped and as-left completion is handled here. The final-steps chapter
 * is attached or detached depending on whether the as-left workflow can finish. InitializeAsync
 * must complete before as-left completion fires; until then the approval flag stays false and the
 * base handler runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Balance.Workflow.AsFoundTest.Mc;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.Balance.Checklist.FinalSteps;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.AsLeftTest.Mc;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow.MC
{
    public class McMaintenanceExecutable : MaintenanceBaseExecutable
    {
        #region constructors and destructors

        public McMaintenanceExecutable(IRecordService recordService, IActivityFactory activityFactory, ICleaningAndInspectionWorkflow cleaningAndInspectionWorkflow, IMcAsFoundTestWorkflow asFoundTestWorkflow, IMcAsLeftTestWorkflow asLeftTestWorkflow, IServiceDataWorkflow serviceDataWorkflow, IBalance balance, ICore core, IDsmService dsmService)
               : base(recordService, activityFactory, cleaningAndInspectionWorkflow, asFoundTestWorkflow, asLeftTestWorkflow, serviceDataWorkflow, false)
        {
            // Only the balance is null-checked here, because it is used directly for the approval
            // query.
            if (balance == null)
                throw new ArgumentNullException(nameof(balance));

            _balance = balance;

            //Final Steps
            _finalStepsChapter = new Chapter { Name = _activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity)) };
            // The item is mandatory, so the final-steps chapter is not complete until the
            // final-steps activity has run.
            _finalStepsItem = new ActivityWorkflowItem(_activityFactory, typeof(FinalStepsActivity), _finalStepsChapter)
            {
                IsMandatory = true
            };
            _finalStepsItem.Completed += _finalStepsActivity_Completed;
            _finalStepsChapter.AddItem(_finalStepsItem);

            // The dashboard is created last, so it receives this executable with the final-steps
            // chapter and item already set.
            DashBoard = new McMaintenanceActivity(this, core, dsmService);
        }

        #endregion constructors and destructors

        #region private fields

        private readonly IBalance _balance;
        private readonly Chapter _finalStepsChapter;
        private bool _isBalanceApproved;

        /// <summary>
        /// Supplies the token passed to the approval query in InitializeAsync.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        #endregion private fields

        #region public properties

        public override string Name => Text.MaintenanceMcWorkflowTitle;

        #endregion public properties

        #region public methods

        #region public task methods

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Last() throws if the base initialization leaves no upcoming chapters. An empty
            // trailing entry is replaced by the final-steps name, so final steps are shown as the
            // last upcoming chapter.
            if (string.IsNullOrEmpty(UpcomingChapters.Last()))
            {
                UpcomingChapters.Remove("");
                UpcomingChapters.Add(_activityFactory.GetActivityDisplayName(typeof(FinalStepsActivity)));
            }

            var isApproved = await _balance.IsApprovedModel(CancellationTokenSource.Token);
            _isBalanceApproved = isApproved;

            // Approved models skip the service-data step, so its name is taken out of the upcoming
            // list.
            if (_isBalanceApproved)
                UpcomingChapters.Remove(_serviceDataWorkflow.Name);
        }

        #endregion public task methods

        #region public non-task methods

        #endregion public non-task methods

        #endregion public methods

        #region protected methods

        protected override void _asLeftTestWorkflow_Completed(object sender, EventArgs e)
        {
            // Balances that are not approved keep the base completion behaviour unchanged.
            if (!_isBalanceApproved)
            {
                base._asLeftTestWorkflow_Completed(sender, e);
                return;
            }

            CloseChaptersForWorkflow(_cleaningAndInspectionWorkflow);
            _activeSubWorkflows.Remove(_cleaningAndInspectionWorkflow);

            // If the as-left workflow can finish and the chapter is absent, final steps become an
            // active chapter. Its name is removed from the front of the upcoming list. Indexing
            // [0] assumes the list is non-empty.
            if (_asLeftTestWorkflow.CanFinish)
            {
                if (!Chapters.Contains(_finalStepsChapter))
                {
                    Chapters.Add(_finalStepsChapter);

                    if (UpcomingChapters[0] == _finalStepsChapter.Name)
                        UpcomingChapters.RemoveAt(0);
                }
            }
            else if (!_asLeftTestWorkflow.CanFinish && Chapters.Contains(_finalStepsChapter))
            {
                // If the as-left workflow can no longer finish, the chapter is taken back and
                // listed again as the next upcoming one.
                Chapters.Remove(_finalStepsChapter);
                UpcomingChapters.Insert(0, _finalStepsChapter.Name);
            }

            UpdateIsNext();
        }

        /// <summary>
        /// Decides which items are highlighted as next, chapter by chapter.
        /// </summary>
        protected override void UpdateIsNext()
        {
            var foundNext = false;

            foreach (var chapter in Chapters)
            {
                if (chapter.Name == Text.AsLeftTestMCWorkflowTitle)
                {
                    // One cancelled mandatory non-certificate item stops the whole as-left chapter
                    // from showing any next item. Otherwise every startable item that has not
                    // passed is marked, so several can be next at once.
                    var anyIncomplete = chapter.MandatoryItems.Any(x => x.GetType() != typeof(CertificateWorkflowItem) && x.Result == ExecutorResult.Canceled);

                    foreach (var item in chapter.MandatoryItems)
                    {
                        if (CanStartItem(item) && (item.Result == ExecutorResult.NoInfo || item.Result == ExecutorResult.Canceled || item.Result == ExecutorResult.Failed || item.Result == ExecutorResult.NotAvailable))
                        {
                            if (!anyIncomplete)
                            {
                                item.IsNext = true;
                                continue;
                            }
                        }

                        item.IsNext = false;
                    }
                }
                else if (chapter.Name == Text.AsFoundTestMCWorkflowTitle || chapter.Name == Text.AsLeftTestsAfterAdjustments)
                {
                    // An item counts as started if its result is anything other than NoInfo,
                    // NotAvailable or Canceled. Once any mandatory non-certificate item has
                    // started, no item in the chapter is offered as next.
                    var anyStarted = chapter.MandatoryItems.Any(x => x.GetType() != typeof(CertificateWorkflowItem) && x.Result != ExecutorResult.NoInfo && x.Result != ExecutorResult.NotAvailable && x.Result != ExecutorResult.Canceled);

                    foreach (var item in chapter.MandatoryItems)
                    {
                        if (item.Result == ExecutorResult.NoInfo || item.Result == ExecutorResult.NotAvailable || item.Result == ExecutorResult.Canceled)
                        {
                            if (CanStartItem(item) && !anyStarted)
                            {
                                item.IsNext = true;
                                continue;
                            }
                        }

                        item.IsNext = false;
                    }
                }
                else if (chapter.Name == _cleaningAndInspectionWorkflow.Name && _cleaningAndInspectionWorkflow.CanFinish)
                {
                    // A finishable cleaning chapter shows nothing as next.
                    foreach (var item in chapter.Items)
                    {
                        item.IsNext = false;
                    }
                }
                else
                {

                    // foundNext is shared across all remaining chapters, so only one item among
                    // them is marked. It is the last startable item of the first such chapter.
                    // Example: with chapters A [a1 startable, a2 not] and B [b1 startable], a1 is
                    // next and a2 and b1 are not.
                    for (var itemIndex = chapter.Items.Count - 1; itemIndex >= 0; itemIndex--)
                    {
                        if (!foundNext && CanStartItem(chapter.Items[itemIndex]))
                        {
                            chapter.Items[itemIndex].IsNext = true;
                            foundNext = true;
                        }
                        else
                        {
                            chapter.Items[itemIndex].IsNext = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a mandatory final-steps item for the given chapter, set up the same way as the
        /// one made in the constructor.
        /// </summary>
        protected override ActivityWorkflowItem GetFinalStepsActivity(Chapter finalSteps)
        {
            return new ActivityWorkflowItem(_activityFactory, typeof(FinalStepsActivity), finalSteps)
            {
                IsMandatory = true
            };
        }

        #endregion protected methods

        #region private methods

        #endregion private methods
    }
}
