/*
 * Builds the set/reset counters chapter, which holds set-counters activities for the DDrive,
 * Burette and DPump modules. CreateTestChapter with a chapter type ignores that type and adds all
 * three activities. CreateTestChapterFromDefinedModules first initializes the module manager and
 * then adds only the activities for module types the manager reports. Both give the chapter the
 * same title, and RepeatAdjustmentsWorkflow matches on that title to swap one for the other. The
 * overload taking finished results returns an empty chapter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using SetCounters = PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.SetCounters;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class SetResetCountersTestChapterFactory : AquariusBaseTestChapterFactory, ISingleModuleSetResetCountersTestChapterFactory
    {
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;

        public SetResetCountersTestChapterFactory(IActivityFactory activityFactory,
                IFunctionalTestDefinedModuleManager moduleManager)
            : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new AquariusMaintenanceChapter();
            chapter.Name = AquariusText.SetResetCountersTitle;

            chapter.AddItem(GetWorkflowItem(typeof(SetCounters.DDrive.WorkflowSetCountersActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(SetCounters.Burette.WorkflowSetCountersActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(SetCounters.DPump.WorkflowSetCountersActivity), chapter));
            return chapter;
        }
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Initialize is awaited before any module query, so the queries run against the
            // initialized manager.
            await _moduleManager.Initialize(cancellationToken);

            var chapter = new AquariusMaintenanceChapter();
            chapter.Name = AquariusText.SetResetCountersTitle;

            // A Burette item is added only when no DDrive module is found. With both DDrive and
            // Burette defined, the chapter gets the DDrive item alone; with only a Burette, it
            // gets the Burette item.
            bool isDDriveSelected = false;
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(
                   ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(SetCounters.DDrive.WorkflowSetCountersActivity), chapter));
                isDDriveSelected = true;
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(
                   ModuleType.Burette, cancellationToken)).Any() && !isDDriveSelected)
            {
                chapter.AddItem(GetWorkflowItem(typeof(SetCounters.Burette.WorkflowSetCountersActivity), chapter));
            }

            // DPump is checked on its own. With no matching modules at all, the returned chapter
            // has no items, which makes RepeatAdjustmentsWorkflow drop the counters chapter.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(
                   ModuleType.DPump, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(SetCounters.DPump.WorkflowSetCountersActivity), chapter));
            }
            
            return chapter;
        }

        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // finishedResults is not read, and the chapter has no name and no items.
            return new AquariusMaintenanceChapter();
        }
    }
}
