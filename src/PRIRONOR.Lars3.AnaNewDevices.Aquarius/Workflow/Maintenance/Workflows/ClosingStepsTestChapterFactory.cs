/*
 * Builds the closing report chapter, naming it with the display name the activity factory gives
 * CreateReportActivity and filling it with one item for that same activity.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.CreateReport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class ClosingStepsTestChapterFactory : ClosingStepsBaseTestChapterFactory, IClosingStepsTestChapterFactory
    {
        /// <summary>
        /// Own reference to the factory also passed to the base, used here only to look up the
        /// chapter's display name.
        /// </summary>
        private readonly IActivityFactory _activityFactory;

        #region Constructors
        public ClosingStepsTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
            _activityFactory = activityFactory;
        }
        #endregion

        public override Chapter CreateCreateReportChapter()
        {
            // One type feeds both the name and the item, so the title always matches the single
            // activity the chapter holds.
            var activityType = typeof(CreateReportActivity);
            var createReportChapter = new AquariusMaintenanceChapter
            {
                Name = _activityFactory.GetActivityDisplayName(activityType)
            };
            createReportChapter.AddItem(GetWorkflowItem(activityType, createReportChapter));
            return createReportChapter;
        }
    }
}
