/*
 * Abstract factory for test chapters: subclasses build a Chapter for each TestChapterType, and
 * GetWorkflowItem wraps an activity type into an ActivityWorkflowItem bound to a given chapter,
 * using the IActivityFactory passed to the constructor.
 */
using System;

using PRIRONOR.Lars3.Workflow;

using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using System.Windows.Controls;
using PRIRONOR.Lars3.Properties;

namespace PRIRONOR.Lars3.WorkflowBase.Workflow
{
    #region WorkflowTestChapterFactory

    public abstract class WorkflowTestChapterBaseFactory : IWorkflowTestChapterBaseFactory
    {
        private readonly IActivityFactory _activityFactory;

        protected WorkflowTestChapterBaseFactory(IActivityFactory activityFactory)
        {
            _activityFactory = activityFactory;
        }

        public abstract Chapter CreateTestChapter(TestChapterType testChapterType);

        public IWorkflowItem GetWorkflowItem(Type type, Chapter chapter, bool isMandatory, string newWorkflowItemName = null)
        {
            // Only IsMandatory is set after construction; the optional name is passed straight
            // through.
            return new ActivityWorkflowItem(_activityFactory, type, chapter, newWorkflowItemName)
            {
                IsMandatory = isMandatory,
            };
        }
    }

    #endregion //WorkflowTestChapterFactory
}
