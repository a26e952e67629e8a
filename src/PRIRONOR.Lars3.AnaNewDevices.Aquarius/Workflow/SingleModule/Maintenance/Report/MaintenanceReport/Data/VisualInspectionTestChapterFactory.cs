/*
 * Builds the visual inspection chapter of a maintenance workflow, adding one visual-checks
 * workflow item per module type through the base class's GetWorkflowItem. There are three ways to
 * build it. The first is a fixed chapter with DDrive, Burette, DSens and DPump items. The second
 * rebuilds the chapter from finished results, adding an item only when its string key is present
 * and attaching that result. The third asks the module manager, which must be initialized first,
 * which modules are defined; there a Burette item is skipped when a DDrive is present, and a
 * GeneratorElectrode item can be added, which the fixed chapter never contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Checklist.VisualChecks.GeneratorElectrode;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.Burette;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DDrive;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DPump;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Checklist.VisualChecks.DSens;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.Maintenance.Report.MaintenanceReport.Data
{
    /// <summary>
    /// 	Adds a test chapter to the workflow
    /// 	id: VisualInspectionWorkflow.TestChapter
    /// </summary>
    public class VisualInspectionTestChapterFactory : AquariusBaseTestChapterFactory, ISingleModuleVisualInspectionTestChapterFactory
    {
        /// <summary>
        /// Only CreateTestChapterFromDefinedModules reads this manager; the other two overloads
        /// build their chapters without it.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;	

        /// <summary> 
        /// Test chapter object created every time a new executor is generated.
        /// </summary>
        /// <param name="activityFactory">Factory that builds this class</param>
        /// <param name="moduleManager">manager containing information about selected module serial numbers and names</param>
        public VisualInspectionTestChapterFactory(IActivityFactory activityFactory, IFunctionalTestDefinedModuleManager moduleManager) : base(activityFactory)
        {
            _moduleManager = moduleManager;
        }

        /// <summary>
        /// Creates Chapter based off certain type
        /// </summary>
        /// <param name="testChapterType">Specifies the type being initiated</param>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        { 
            // The testChapterType argument is not read, so every call yields the same four items
            // in the same order.
            var chapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.VisualInspectionTitle
            };

            //We need one program for every unique module type. 
            chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter, true));
            chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter, true));
            chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter, true));
            chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter, true));

            return chapter;
        }

        /// <summary>
        /// Creates Chapter based off the list of finished results
        /// </summary>
        /// <param name="finishedResults">Specifies the list of finished results</param>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        { 
            // Only this overload sets IsFilteredList, to false; the other two keep the chapter's
            // default.
            var chapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.VisualInspectionTitle
            };

            //We need one program for every unique module type. 
            ExecutorResult executorResult;
            // Keys are string literals matched by string equality against the object keys, so a
            // missing or differently spelled key just leaves that item out. The item order follows
            // these checks, not the dictionary order. For example, a dictionary holding
            // "DPumpVisualChecks" and "DSensVisualChecks" yields DSens, then DPump. An empty
            // dictionary yields a chapter with no items.
            if (finishedResults.TryGetValue("DDriveVisualChecks", out executorResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter, true, executorResult));
            }

            if (finishedResults.TryGetValue("BuretteVisualChecks", out executorResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter, true, executorResult));
            }

            if (finishedResults.TryGetValue("DSensVisualChecks", out executorResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter, true, executorResult));
            }

            if (finishedResults.TryGetValue("DPumpVisualChecks", out executorResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter, true, executorResult));
            }

            // GeneratorElectrode results are reloaded here even though the fixed chapter above
            // never offers that item.
            if (finishedResults.TryGetValue("GeneratorElectrodeVisualChecks", out executorResult))
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeVisualChecksActivity), chapter, true, executorResult));
            }

            return chapter;
        }

        /// <summary> 
        /// Test chapter object created every time a new executor is generated when using the defined modules workflow.
        /// </summary>
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Initialize is awaited before any module query below. The same cancellation token is
            // passed to it and to every query.
            await _moduleManager.Initialize(cancellationToken);

            var chapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.VisualInspectionTitle
            };

            // Records whether a DDrive is defined so that the Burette check can be skipped. For
            // this to work, the DDrive check must stay before the Burette check.
            bool isDDriveSelected = false;
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowVisualChecksActivity), chapter, true));
                isDDriveSelected = true;
            }
            // The Burette query is the left operand of &&, so it is still awaited when a DDrive is
            // selected; only the item is skipped. For example, if both DDrive and Burette are
            // defined, the chapter gets only the DDrive item. If only a Burette is defined, it
            // gets the Burette item.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any() && !isDDriveSelected )
            {
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowVisualChecksActivity), chapter, true));
            }
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DSens, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensWorkflowVisualChecksActivity), chapter, true));
            }
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowVisualChecksActivity), chapter, true));
            }
            // GeneratorElectrode is queried even though it is not among the four types that the
            // fixed chapter adds.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeVisualChecksActivity), chapter, true));
            }

            // If no module of any queried type is defined, the returned chapter has no items.
            return chapter;
        }
        
    }
}
