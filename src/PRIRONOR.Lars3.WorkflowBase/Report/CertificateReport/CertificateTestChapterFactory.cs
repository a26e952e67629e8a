using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport
{
    /// <summary>
    /// Base of the chapter factories of the certificate reports: a chapter is built either new or,
    /// for a resumed report, from the results of the steps already finished, whose items then show
    /// their earlier result.
    /// </summary>
    public abstract class CertificateTestChapterFactory : WorkflowTestChapterBaseFactory, ICertificateTestChapterFactory
    {
        private readonly IActivityFactory _activityFactory;

        protected CertificateTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
            _activityFactory = activityFactory;
        }

        public abstract Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults);

        /// <summary>
        /// Creates the item of an activity; enabled makes it mandatory. With a result the item starts
        /// with that result, as a step finished before.
        /// </summary>
        public IWorkflowItem GetWorkflowItem(Type activityType, Chapter chapter, bool enabled = true, ExecutorResult? result = null)
        {
            var item = result.HasValue
                ? new CertificateActivityWorkflowItem(_activityFactory, activityType, chapter, result.Value)
                : new ActivityWorkflowItem(_activityFactory, activityType, chapter);
            item.IsMandatory = enabled;
            return item;
        }
    }

    /// <summary>
    /// Item of a step that already has a result (restored from a suspended report); starting it runs the activity again.
    /// </summary>
    public class CertificateActivityWorkflowItem : ActivityWorkflowItem
    {
        public CertificateActivityWorkflowItem(IActivityFactory activityFactory, Type activityType, Chapter chapter, ExecutorResult result)
            : base(activityFactory, activityType, chapter)
        {
            Result = result;
        }
    }
}
