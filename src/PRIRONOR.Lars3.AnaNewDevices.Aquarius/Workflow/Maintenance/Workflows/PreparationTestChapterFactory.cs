/*
 * Builds the preparation chapter, which always has two items: PreparationActivity and then
 * DataExportActivity. Each item comes from the base GetWorkflowItem with the chapter as its owner.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Preparation;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.Workflow;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class PreparationTestChapterFactory : AquariusBaseTestChapterFactory, IPreparationTestChapterFactory
    {
        public PreparationTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
        }

        /// <summary>
        /// testChapterType is not read, so every chapter type gets the same two-item chapter.
        /// </summary>
        public override Chapter CreateTestChapter(WorkflowBase.Workflow.TestChapterType testChapterType)
        {
            var chapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.PreparationTitle
            };

            chapter.AddItem(GetWorkflowItem(typeof(PreparationActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(DataExportActivity), chapter));

            return chapter;
        }

        /// <summary>
        /// finishedResults is not read either. Both items get the fixed arguments true and
        /// ExecutorResult.Passed, and IsFilteredList is set to false.
        /// </summary>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            var chapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.PreparationTitle
            };

            chapter.AddItem(GetWorkflowItem(typeof(PreparationActivity), chapter, true, ExecutorResult.Passed));
            chapter.AddItem(GetWorkflowItem(typeof(DataExportActivity), chapter, true, ExecutorResult.Passed));

            return chapter;
        }
    }
}
