/*
 * Builds the functional-tests chapter of the single-module maintenance report in three ways: a
 * fixed list of test items, a list filtered by as-left results that have already finished, or a
 * list driven by the modules currently defined in the module manager. In the last two, the
 * firmware check picks the DDrive and DPump activity types through inherited helpers. The results
 * overload is synchronous, so it blocks on the async firmware query. The defined-modules method
 * awaits that query and initialises the module manager before asking for any module list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Test;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DDrive.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DPump.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    public class FunctionalTestsAsLeftTestChapterFactory : AquariusBaseTestChapterFactory, ISingleModuleFunctionalTestsAsLeftTestChapterFactory
    {
        /// <summary>
        /// Only read by CreateTestChapterFromDefinedModules, which initialises it before querying.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        private readonly IFirmwareChecker _firmwareChecker;

        /// <summary>
        /// Both extra dependencies are mandatory; a null one throws ArgumentNullException naming
        /// the parameter, before any field is assigned.
        /// </summary>
        public FunctionalTestsAsLeftTestChapterFactory(IActivityFactory activityFactory, IFunctionalTestDefinedModuleManager moduleManager, IFirmwareChecker firmwareChecker) : base(activityFactory)
        {
            if (moduleManager == null)
            {
                throw new ArgumentNullException("moduleManager");
            }
            if (firmwareChecker == null)
            {
                throw new ArgumentNullException("firmwareChecker");
            }
            _moduleManager = moduleManager;
            _firmwareChecker = firmwareChecker;
        }

        /// <summary>
        /// The chapter type argument is not read, so every call returns the same four enabled items
        /// in DDrive, DSensor, Burette, DPump order. These use the fixed DDrive and DPump
        /// activities with no firmware check and include no generator electrode item.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var maintenanceChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.FunctionalTestsTitle
            };

            maintenanceChapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowTestActivity), maintenanceChapter, enabled: true));
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), maintenanceChapter, enabled: true));
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), maintenanceChapter, enabled: true));
            maintenanceChapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowTestActivity), maintenanceChapter, enabled: true));

            return maintenanceChapter;
        }

        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // Queried before any lookup, so this overload blocks on the firmware check even when
            // no key below matches.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();

            var maintenanceChapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.FunctionalTestsAsLeftWorkflowTitle
            };

            ExecutorResult testResult;
            // Only tests whose exact as-left key is present get an item, in DDrive, Burette,
            // DSens, DPump, GeneratorElectrode order. For example, results holding just "DPump
            // AsLeft" and "DDrive AsLeft" give two items, DDrive then DPump. An empty dictionary
            // gives an empty chapter.
            if (finishedResults.TryGetValue("DDrive AsLeft", out testResult))
            {
                maintenanceChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), maintenanceChapter, true, testResult));
            }
            if (finishedResults.TryGetValue("Burette AsLeft", out testResult))
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), maintenanceChapter, true, testResult));
            }
            if (finishedResults.TryGetValue("DSens AsLeft", out testResult))
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), maintenanceChapter, true, testResult));
            }
            if (finishedResults.TryGetValue("DPump AsLeft", out testResult))
            {
                maintenanceChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), maintenanceChapter, true, testResult));
            }
            if (finishedResults.TryGetValue("GeneratorElectrode AsLeft", out testResult))
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestSingleModuleActivity), maintenanceChapter, true, testResult));
            }

            return maintenanceChapter;
        }

        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Fetched once and reused for both the DDrive and the DPump item.
            var firmwareIsV2AndAbove = await _firmwareChecker.FirmwareIsV2AndAbove(cancellationToken);

            // Must finish before the module queries below, each of which asks the manager again
            // with the same token.
            await _moduleManager.Initialize(cancellationToken);

            var maintenanceChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.FunctionalTestsTitle
            };

            // Set when a DDrive item is added, so the burette test can be skipped.
            bool isDDriveSelected = false;
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), maintenanceChapter));
                isDDriveSelected = true;
            }
            // Burette is added only when a burette is defined and no DDrive is; with both defined,
            // the chapter holds the DDrive test alone.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any() && !isDDriveSelected)
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), maintenanceChapter));
            }
            // Items here rely on the helper's defaults for enabled state and result, unlike the
            // other overloads, which pass enabled true.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DSens, cancellationToken)).Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), maintenanceChapter));
            }
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), maintenanceChapter));
            }
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                maintenanceChapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestSingleModuleActivity), maintenanceChapter));
            }

            return maintenanceChapter;
        }

        /// <summary>
        /// Runs the async check on a thread-pool thread and blocks until it ends, so its
        /// continuation does not need the caller's synchronization context. It cannot be cancelled,
        /// and a failure surfaces as an AggregateException from Wait.
        /// </summary>
        private bool FirmwareIsV2AndAbove()
        {
            var task = Task.Run(async () => await _firmwareChecker.FirmwareIsV2AndAbove(CancellationToken.None));
            task.Wait();
            return task.Result;
        }
    }
}
