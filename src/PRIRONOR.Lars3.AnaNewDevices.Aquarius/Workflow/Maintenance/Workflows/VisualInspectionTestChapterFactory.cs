/*
 * Builds the visual inspection maintenance chapter in three ways, each an
 * AquariusMaintenanceChapter with the visual inspection title and visual-check items in one fixed
 * order. One path adds a constant set of checks. Another rebuilds the chapter from a dictionary of
 * finished results keyed by check name. The third initializes the defined-module manager and adds
 * module-specific checks only for module types it reports. Item creation is delegated to the base
 * factory's GetWorkflowItem.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.MainDevice;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class VisualInspectionTestChapterFactory : AquariusBaseTestChapterFactory, IVisualInspectionTestChapterFactory
    {
        /// <summary>
        /// Used only by CreateTestChapterFromDefinedModules, which initializes it at the start of
        /// every call.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;

        public VisualInspectionTestChapterFactory(IActivityFactory activityFactory, IFunctionalTestDefinedModuleManager moduleManager) : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }

        /// <summary>
        /// The testChapterType argument is not read. Every call returns MainDevice, DDrive,
        /// Burette, DSens and DPump checks in that order, with no generator electrode check and no
        /// module lookup.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var chapter = new AquariusMaintenanceChapter();

            chapter.Name = AquariusText.VisualInspectionTitle;

            chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowVisualChecksActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter));

            return chapter;
        }

        /// <summary>
        /// Only checks whose key is present get an item, each passed its stored result, and items
        /// follow the fixed order below whatever the dictionary's order. An empty dictionary gives
        /// a chapter with no items. For example, keys DPumpVisualChecks and MainDeviceVisualChecks
        /// give MainDevice then DPump.
        /// </summary>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // Only this path sets IsFilteredList; the other two leave the chapter's default.
            var chapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.VisualInspectionTitle
            };

            // Keys are matched by exact string equality, so a key with other spelling or casing is
            // skipped without error.
            if (finishedResults.TryGetValue("MainDeviceVisualChecks", out var activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowVisualChecksActivity), chapter, true, activityResult));
            }

            if (finishedResults.TryGetValue("DDriveVisualChecks", out activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter, true, activityResult));
            }

            if (finishedResults.TryGetValue("BuretteVisualChecks", out activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter, true, activityResult));
            }

            if (finishedResults.TryGetValue("DSensVisualChecks", out activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter, true, activityResult));
            }

            if (finishedResults.TryGetValue("DPumpVisualChecks", out activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter, true, activityResult));
            }

            if (finishedResults.TryGetValue("GeneratorElectrodeVisualChecks", out activityResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeVisualChecksActivity), chapter, true, activityResult));
            }

            return chapter;
        }

        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Initialize is awaited first on every call, so every module query below runs only
            // after it completes.
            await _moduleManager.Initialize(cancellationToken);

            var chapter = new AquariusMaintenanceChapter();

            chapter.Name = AquariusText.VisualInspectionTitle;

            // The main device check is always added first, whatever modules are defined.
            chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowVisualChecksActivity), chapter));
            // A module type's check is added only when the lookup returns at least one entry. For
            // example, with only one DPump defined, the chapter holds the MainDevice, DSens and
            // DPump checks.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter));
            }

            // The DSens check is added unconditionally, between the Burette and DPump checks.
            chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter));
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeVisualChecksActivity), chapter));
            }

            return chapter;
        }
    }
}
