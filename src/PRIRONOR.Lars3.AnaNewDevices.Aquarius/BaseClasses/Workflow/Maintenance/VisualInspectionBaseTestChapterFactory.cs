/*
 * Builds the visual-inspection maintenance chapter in three ways. The first is a fixed list of
 * five visual checks. The second is a rebuild from finished results, which adds only the checks
 * whose string key is present, each with its stored result. The third is a module-aware list that
 * adds the optional checks only when the module manager reports at least one module of that type.
 * Items keep one order: MainDevice, DDrive, Burette, DSens, DPump, then GeneratorElectrode where
 * included. The module-aware builder initializes the manager itself on every call before querying
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.MainDevice;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.Maintenance
{
    public abstract class VisualInspectionBaseTestChapterFactory :
        AquariusBaseTestChapterFactory, IVisualInspectionTestChapterFactory
    {
        /// <summary>
        /// Used only by the module-aware builder.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;

        public VisualInspectionBaseTestChapterFactory(IActivityFactory activityFactory,
            IFunctionalTestDefinedModuleManager moduleManager) : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }

        /// <summary>
        /// The chapter-type argument is not read, so every call gives the same five items without
        /// the generator electrode check.
        /// </summary>
        public override Chapter CreateTestChapter(WorkflowBase.Workflow.TestChapterType testChapterType)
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
        /// For example, a dictionary holding "MainDeviceVisualChecks" mapped to Passed and
        /// "DPumpVisualChecks" mapped to Failed yields two items in that order. Each of them is
        /// created with the true flag and its result. Other keys are ignored, and an empty
        /// dictionary gives an empty chapter. Only this builder sets IsFilteredList to false.
        /// </summary>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            var chapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.VisualInspectionTitle
            };
            // Reused by every lookup below; each TryGetValue overwrites it before use.
            ExecutorResult result;
            if (finishedResults.TryGetValue("MainDeviceVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowVisualChecksActivity), chapter, true, result));
            }

            if (finishedResults.TryGetValue("DDriveVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter, true, result));
            }

            if (finishedResults.TryGetValue("BuretteVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter, true, result));
            }

            if (finishedResults.TryGetValue("DSensVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter, true, result));
            }

            if (finishedResults.TryGetValue("DPumpVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter, true, result));
            }

            // The generator electrode check appears only in this rebuild and in the module-aware
            // builder, never in the fixed list.
            if (finishedResults.TryGetValue("GeneratorElectrodeVisualChecks", out result))
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeVisualChecksActivity), chapter, true,
                    result));
            }

            return chapter;
        }

        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Awaited before any module query. If cancellation is raised here or during a later
            // query, the method throws and no chapter is returned.
            await _moduleManager.Initialize(cancellationToken);
            
            var chapter = new AquariusMaintenanceChapter();

            chapter.Name = AquariusText.VisualInspectionTitle;
            chapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowVisualChecksActivity), chapter));

            // The item is added when the returned collection has at least one entry; an empty
            // result skips DDrive.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter));
            }

            // DSens is added without a module query, like the main device, and sits between the
            // conditional items so the order stays fixed.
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
