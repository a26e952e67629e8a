using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Properties;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// Test chapter "to_be-activity" for maintenance
    /// </summary>
    public class SpecialDefineNextStepsTestChapterFactory : AquariusBaseTestChapterFactory,
        ISpecialDefineNextStepsTestChapterFactory
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="activityFactory">Activity factory to create activities</param>
        public SpecialDefineNextStepsTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
        }

        /// <summary>
        /// Create the test chapter
        /// </summary>
        /// <param name="testChapterType">Specifies the workflow type</param>
        /// <returns>DefineNextSteps-Chapter with items depends on workflow type</returns>
        public override Chapter CreateTestChapter(WorkflowBase.Workflow.TestChapterType testChapterType)
        {
            // New-job chapter holding only the next-steps activity; testChapterType is not used
            // because the content is the same for every type.
            Chapter chapter = new Chapter
            {
                Name = WorkflowBaseText.DefineNextStepsTitle
            };

            chapter.AddItem(GetWorkflowItem(typeof(SpecialDefineNextStepsActivity), chapter));

            return chapter;
        }

        /// <summary>
        /// Makes a chapter for a calibration certificate
        /// </summary>
        /// <param name="finishedResults">List of finished results</param>
        /// <returns>Chapter with appropriate activities according to the list type</returns>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // IsFilteredList is false so the certificate lists the item without filtering.
            Chapter chapter = new Chapter
            {
                IsFilteredList = false,
                Name = WorkflowBaseText.DefineNextStepsTitle
            };

            // The finished results are not consulted; the activity is always recorded as Success
            // for the certificate.
            chapter.AddItem(GetWorkflowItem(typeof(SpecialDefineNextStepsActivity), chapter,
                true, ExecutorResult.Passed));

            return chapter;
        }
    }
}
