using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.DefineModules;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    /// <summary>
    /// The define-modules chapter of the preventive maintenance: one mandatory step, named like its
    /// activity; for a resumed report the step keeps the result it had.
    /// </summary>
    public class DefineModulesTestChapterFactory : AquariusBaseTestChapterFactory, IDefineModulesTestChapterFactory
    {
        private readonly IActivityFactory _activityFactory;

        public DefineModulesTestChapterFactory(IActivityFactory activityFactory)
            : base(activityFactory)
        {
            _activityFactory = activityFactory;
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var type = typeof(DefineModulesActivity);
            var chapter = new AquariusMaintenanceChapter { Name = _activityFactory.GetActivityDisplayName(type) };
            chapter.AddItem(GetWorkflowItem(type, chapter));
            return chapter;
        }

        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            var type = typeof(DefineModulesActivity);
            var chapter = new AquariusMaintenanceChapter { Name = _activityFactory.GetActivityDisplayName(type), IsFilteredList = false };
            chapter.AddItem(GetWorkflowItem(type, chapter, true, ExecutorResult.Passed));
            return chapter;
        }
    }
}
