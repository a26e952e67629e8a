/*
 * Builds the define-next-steps chapter, which holds a single DefineNextStepsActivity item. The
 * chapter can be built fresh or restored from a dictionary of finished results. Restoring depends
 * on the key DefineNextStepsActivity.UniqueExtension: if it is absent, no chapter is produced and
 * the method returns null.
 */
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineNextSteps;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class DefineNextStepsTestChapterFactory : AquariusBaseTestChapterFactory, IDefineNextStepsTestChapterFactory
    {
        public DefineNextStepsTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
        }
        
        /// <summary>
        /// testChapterType is not used; every call yields the same one-item chapter with no prior
        /// result.
        /// </summary>
        public override Lars3.Workflow.Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new Lars3.Workflow.Chapter
            {
                Name = Lars3.WorkflowBase.Properties.WorkflowBaseText.DefineNextStepsTitle
            };
            chapter.AddItem(GetWorkflowItem(typeof(DefineNextStepsActivity), chapter, true, null));
            return chapter;
        }
        
        public override Lars3.Workflow.Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // The finished result found under the activity's UniqueExtension key is passed to the
            // item so it starts from that outcome.
            if (finishedResults.TryGetValue(DefineNextStepsActivity.UniqueExtension, out var finishedResult))
            {
                var chapter = new Lars3.Workflow.Chapter
                {
                    IsFilteredList = false,
                    Name = Lars3.WorkflowBase.Properties.WorkflowBaseText.DefineNextStepsTitle
                };
                chapter.AddItem(GetWorkflowItem(typeof(DefineNextStepsActivity), chapter, true, finishedResult));
                return chapter;
            }
            
            // Returns null, not an empty chapter, when no result was stored for this activity.
            return null;
        }
    }
}
