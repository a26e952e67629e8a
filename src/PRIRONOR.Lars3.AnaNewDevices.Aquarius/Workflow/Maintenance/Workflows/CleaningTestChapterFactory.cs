/*
 * Builds the maintenance chapter titled with the cleaning text, filling it with one workflow item
 * per cleaning activity. It does this in three ways: from a fixed list, from stored results, or
 * trimmed to the modules the module manager reports as defined. Each way adds items in the same
 * order (MainDevice, DDrive, Burette, DSens, DPump, then GeneratorElectrode where included), so
 * item order never depends on input order.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.Cleaning.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.Cleaning.MainDevice;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class CleaningTestChapterFactory : AquariusBaseTestChapterFactory, ICleaningTestChapterFactory
    {
        /// <summary>
        /// Source of the defined modules; only CreateTestChapterFromDefinedModules uses it,
        /// initializing it before each build.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;

        public CleaningTestChapterFactory(IActivityFactory activityFactory, IFunctionalTestDefinedModuleManager moduleManager)
            : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }

        #region Methods to create chapters from predefined values

        /// <summary>
        /// Returns the same five items whatever chapter type is passed, since the argument is not
        /// read; GeneratorElectrode is not among them, unlike in the other two methods.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var cleaningChapter = new AquariusMaintenanceChapter
            {
                Name = Text.Cleaning,
            };

            cleaningChapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowCleaningActivity), cleaningChapter));
            cleaningChapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowCleaningActivity), cleaningChapter));
            cleaningChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowCleaningActivity), cleaningChapter));
            cleaningChapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowCleaningActivity), cleaningChapter));
            cleaningChapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowCleaningActivity), cleaningChapter));

            return cleaningChapter;
        }

        /// <summary>
        /// Rebuilds the chapter from results stored under fixed string keys, adding an item, with
        /// true and the found result passed to GetWorkflowItem, only for each key present. An empty
        /// dictionary yields a named chapter with no items, and a null one throws on the first
        /// TryGetValue. Example: results under GeneratorElectrodeCleaning and MainDeviceCleaning
        /// give MainDevice then GeneratorElectrode, in whatever order the dictionary holds them.
        /// </summary>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // Only this method sets IsFilteredList, here to false.
            var chapter = new AquariusMaintenanceChapter { IsFilteredList = false, Name = Text.Cleaning };

            if (finishedResults.TryGetValue("MainDeviceCleaning", out var result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowCleaningActivity), chapter, true, result));
            }
            // The same result variable is reused by each lookup; a failed lookup resets it, but no
            // item is added then.
            if (finishedResults.TryGetValue("DDriveCleaning", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowCleaningActivity), chapter, true, result));
            }
            if (finishedResults.TryGetValue("BuretteCleaning", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowCleaningActivity), chapter, true, result));
            }
            if (finishedResults.TryGetValue("DSensCleaning", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowCleaningActivity), chapter, true, result));
            }
            if (finishedResults.TryGetValue("DPumpCleaning", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowCleaningActivity), chapter, true, result));
            }
            if (finishedResults.TryGetValue("GeneratorElectrodeCleaning", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeCleaningActivity), chapter, true, result));
            }
            return chapter;
        }
        #endregion

        #region Methods to create chapters from defined modules

        /// <summary>
        /// Initialize is awaited before any module query, and the four queries run one after
        /// another with the same token. MainDevice and DSens are always added; each other item
        /// needs a non-empty module list. Example: if only a Burette is defined, the chapter holds
        /// MainDevice, Burette, DSens.
        /// </summary>
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            await _moduleManager.Initialize(cancellationToken);

            var cleaningChapter = new AquariusMaintenanceChapter();
            cleaningChapter.Name = Text.Cleaning;
            cleaningChapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowCleaningActivity), cleaningChapter));

            //if DDrive is defined, add item to chapter
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                cleaningChapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowCleaningActivity), cleaningChapter));
            }

            //if Burette is defined, add item to chapter
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                cleaningChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowCleaningActivity), cleaningChapter));
            }
            // DSens is added unconditionally between the Burette and DPump checks, keeping its
            // place in the order.
            cleaningChapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowCleaningActivity), cleaningChapter));

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                cleaningChapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowCleaningActivity), cleaningChapter));
            }
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                cleaningChapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeCleaningActivity), cleaningChapter));
            }
            return cleaningChapter;
        }
        #endregion
    }
}
