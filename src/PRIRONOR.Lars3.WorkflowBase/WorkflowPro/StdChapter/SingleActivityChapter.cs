using System;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter
{
    /// <summary>
    /// A chapter holding one activity item.
    /// </summary>
    public class SingleActivityChapter : ChapterBasePro
    {
        /// <param name="chapterName">Name of the chapter</param>
        /// <param name="activityFactory">Factory that creates the activity</param>
        /// <param name="workflowHandle">The workflow that holds the chapter</param>
        /// <param name="activityType">Type of the activity</param>
        /// <param name="activityTitle">Name of the item</param>
        /// <param name="isMandatory">Whether the item must be done to close the chapter</param>
        /// <param name="workflowItemConfiguration">Configuration handed to the activity, or null</param>
        public SingleActivityChapter(string chapterName, IActivityFactory activityFactory, IWorkflowBaseProHandle workflowHandle,
            Type activityType, string activityTitle, bool isMandatory = true, object workflowItemConfiguration = null)
            : base(chapterName, activityFactory, workflowHandle)
        {
            AddActivityWorkflowItem(activityType, isMandatory, activityTitle, workflowItemConfiguration);
        }
    }
}
