/*
 * Builds the maintenance chapter that holds the set-counters activities for DDrive, Burette and
 * DPump modules. One overload adds all three items unconditionally. The async method adds each
 * item only when the module manager reports at least one module of that type. The overload taking
 * finished results returns an empty, unnamed chapter. Items are always added in the order DDrive,
 * Burette, DPump.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class SetResetCountersTestChapterFactory : AquariusBaseTestChapterFactory, ISetResetCountersTestChapterFactory
    {
        /// <summary>
        /// Used only by the async method, which initializes it on every call and then queries it
        /// for each module type.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        
        public SetResetCountersTestChapterFactory(IActivityFactory activityFactory,
            IFunctionalTestDefinedModuleManager moduleManager) : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }
        
        /// <summary>
        /// Creates the test chapter with all modules.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var maintenanceChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.SetResetCountersTitle,
            };
            
            // The async method below adds the same items in the same order, so both chapters list
            // them alike.
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.DDrive.WorkflowSetCountersActivity), maintenanceChapter));
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.Burette.WorkflowSetCountersActivity), maintenanceChapter));
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.DPump.WorkflowSetCountersActivity), maintenanceChapter));

            return maintenanceChapter;
        }

        /// <summary>
        /// Creates the test chapter with the actual defined modules in the module manager.
        /// </summary>
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Awaited before any module query, so every lookup below runs after initialization. A
            // cancellation here or in a lookup leaves the method before any chapter is returned.
            await _moduleManager.Initialize(cancellationToken);
            var maintenanceChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.SetResetCountersTitle
            };

            // Any() only checks for at least one entry. Two DDrive modules still add one item, and
            // no modules add none, so the chapter can end up with no items.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken))
                .Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.DDrive.WorkflowSetCountersActivity), maintenanceChapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.Burette.WorkflowSetCountersActivity), maintenanceChapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken))
                .Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(SetCounters.DPump.WorkflowSetCountersActivity), maintenanceChapter));
            }
            
            return maintenanceChapter;
        }

        public override Chapter CreateTestChapter(System.Collections.Generic.Dictionary<object, ExecutorResult> finishedResults)
        {
            // The finished results are ignored, and the returned chapter has neither a name nor
            // any items.
            return new AquariusMaintenanceChapter();
        }
    }
}
