/*
 * Builds the as-found functional tests chapter, which holds up to three items: a DDrive test, a
 * burette test and a DPump test. The DDrive and DPump item types are chosen from a firmware flag
 * that is queried synchronously on every build. Chapters come from one of three paths. A fresh
 * build includes all three items, and a restore includes those with a stored result. A
 * defined-modules build first initializes the module manager, then includes only the module types
 * that have at least one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class FunctionalTestsAsFoundTestChapterFactory : AquariusBaseTestChapterFactory, IFunctionalTestsAsFoundTestChapterFactory
    {
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        private readonly IFirmwareChecker _firmwareChecker;

        public FunctionalTestsAsFoundTestChapterFactory(IActivityFactory activityFactory, IFunctionalTestDefinedModuleManager moduleManager, IFirmwareChecker firmwareChecker)
            : base(activityFactory)
        {
            // Both dependencies are checked here; activityFactory is passed to the base without a
            // check in this class.
            if (moduleManager == null)
            {
                throw new ArgumentNullException(nameof(moduleManager));
            }

            if (firmwareChecker == null)
            {
                throw new ArgumentNullException(nameof(firmwareChecker));
            }

            _moduleManager = moduleManager;
            _firmwareChecker = firmwareChecker;
        }

        public override Lars3.Workflow.Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            // The firmware flag decides which DDrive and DPump activity types are used.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();
            var aquariusMaintenanceChapter = new AquariusMaintenanceChapter
            {
                Name = Properties.AquariusText.FunctionalTestsAsFoundWorkflowTitle
            };
            // testChapterType is ignored; all three items are always added, in DDrive, burette,
            // DPump order.
            aquariusMaintenanceChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), aquariusMaintenanceChapter, true, null));
            aquariusMaintenanceChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), aquariusMaintenanceChapter, true, null));
            aquariusMaintenanceChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), aquariusMaintenanceChapter, true, null));
            return aquariusMaintenanceChapter;
        }

        public override Lars3.Workflow.Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();
            var aquariusMaintenanceChapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = Properties.AquariusText.FunctionalTestsAsFoundWorkflowTitle
            };

            // Keys are fixed strings per test. An item is added only when its key is present, so a
            // result set with none of them yields an empty chapter, not null.
            if (finishedResults.TryGetValue("DDrive AsFound", out var finishedResult))
            {
                aquariusMaintenanceChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), aquariusMaintenanceChapter, true, finishedResult));
            }

            if (finishedResults.TryGetValue("Burette AsFound", out finishedResult))
            {
                aquariusMaintenanceChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), aquariusMaintenanceChapter, true, finishedResult));
            }

            if (finishedResults.TryGetValue("DPump AsFound", out finishedResult))
            {
                aquariusMaintenanceChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), aquariusMaintenanceChapter, true, finishedResult));
            }

            return aquariusMaintenanceChapter;
        }
        
        public async Task<Lars3.Workflow.Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // The firmware query runs before Initialize, so it does not depend on the module
            // manager's state.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();
            
            // Initialize is awaited before any module query and runs again on each call.
            await _moduleManager.Initialize(cancellationToken);
            
            var chapter = new AquariusMaintenanceChapter
            {
                Name = Properties.AquariusText.FunctionalTestsAsFoundWorkflowTitle,
            };
            
            // A module type with no entries gets no item. For example, if only burettes are
            // defined, the chapter holds just the burette test.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), chapter, true, null));
            }
            
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), chapter, true, null));
            }
            
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), chapter, true, null));
            }
            
            return chapter;
        }

        /// <summary>
        /// Blocks the caller until the asynchronous firmware check completes, with no cancellation.
        /// Running the check through Task.Run means its continuations do not need the calling
        /// thread's synchronization context while that thread waits. A failure surfaces from Wait
        /// as an AggregateException.
        /// </summary>
        private bool FirmwareIsV2AndAbove()
        {
            var task = Task.Run(async () => await _firmwareChecker.FirmwareIsV2AndAbove(CancellationToken.None));
            task.Wait();
            return task.Result;
        }
    }
}
