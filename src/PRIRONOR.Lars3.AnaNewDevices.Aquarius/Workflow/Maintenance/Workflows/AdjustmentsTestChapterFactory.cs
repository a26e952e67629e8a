/*
 * Builds the Adjustments maintenance chapter as an ordered list of workflow items for sensor,
 * drive, spindle compensation, piston force and generator interface adjustments. Each build asks
 * the firmware checker once, and that answer picks the V2 or the older activity type for spindle
 * compensation and piston force. There are three entry points: one adds a fixed set of four items
 * without checking modules; one adds items only for module types the module manager reports and
 * attaches earlier results looked up by fixed string keys; and an async one filters by modules
 * alone. The module manager is initialized before it is queried on each module-based build, and
 * items appear in the order they are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForce.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonForceV2;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.PistonHomePosition.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensation.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DDrive.SpindleCompensationV2;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Adjustment.DSensor.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Adjustment.GeneratorInterface;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    public class AdjustmentsTestChapterFactory : AquariusBaseTestChapterFactory, IAdjustmentsTestChapterFactory
    {
        /// <summary>
        /// Reports which module types are defined; each module-based build initializes it again
        /// before querying.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        private readonly IFirmwareChecker _firmwareChecker;

        public AdjustmentsTestChapterFactory(IActivityFactory activityFactory,
            IFunctionalTestDefinedModuleManager moduleManager, IFirmwareChecker firmwareChecker) : base(activityFactory)
        {
            // Failing here surfaces a missing dependency when the factory is constructed, not on
            // the first chapter build.
            if (moduleManager == null) throw new ArgumentNullException(nameof(moduleManager));
            if (firmwareChecker == null) throw new ArgumentNullException(nameof(firmwareChecker));

            _moduleManager = moduleManager;
            _firmwareChecker = firmwareChecker;
        }

        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            // Reading the firmware flag once keeps the spindle and piston items on the same
            // generation.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();
            var chapter = new AquariusMaintenanceChapter();
            chapter.Name = AquariusText.AdjustmentsTitle;

            // No module check is made here, so these four items are always added in this order,
            // and the generator interface item is never added.
            chapter.AddItem(GetWorkflowItem(typeof(DSensorAdjustmentActivity), chapter));
            chapter.AddItem(GetWorkflowItem(typeof(DDriveAdjustmentActivity), chapter));
            chapter.AddItem(GetWorkflowItem(GetSpindleCompensationAdjustmentType(firmwareIsV2AndAbove), chapter));
            chapter.AddItem(GetWorkflowItem(GetPistonForceAdjustmentType(firmwareIsV2AndAbove), chapter));
            return chapter;
        }

        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            var chapter = new AquariusMaintenanceChapter() { IsFilteredList = false };
            chapter.Name = AquariusText.AdjustmentsTitle;

            // Task.Run plus Wait blocks the caller until every item has been added; any exception
            // reaches the caller wrapped in an AggregateException, and CancellationToken.None
            // means the work cannot be cancelled.
            Task.Run(async () =>
            {
                await AddChapterItemsFromFinishedResultsAsync(finishedResults, chapter, CancellationToken.None);
            }).Wait();

            return chapter;
        }

        private async Task AddChapterItemsFromFinishedResultsAsync(Dictionary<object, ExecutorResult> finishedResults,
            Chapter chapter, CancellationToken cancellationToken)
        {
            // The firmware answer is fetched before the module manager is initialized, so a
            // failing firmware check stops the build before any module query.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();

            // Initialize must come before the module queries below.
            await _moduleManager.Initialize(cancellationToken);
            // Any() turns the query into a gate: at least one reported DSens entry adds the sensor
            // item, and an empty result skips it and its stored result.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DSens, cancellationToken)).Any())
            {
                // A matching key adds the item with the stored result; a missing key adds the same
                // plain item that a fresh build would add.
                if (finishedResults.TryGetValue("DSens Adj",
                    out ExecutorResult executorResult))
                {
                    chapter.AddItem(GetWorkflowItem(typeof(DSensorAdjustmentActivity),
                        chapter, false, executorResult));
                }
                else
                {
                    chapter.AddItem(GetWorkflowItem(typeof(DSensorAdjustmentActivity), chapter));
                }
            }

            if ((await _moduleManager
                .GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                // A DDrive module gates three items, and each one looks up its own key; for
                // example, a dictionary holding only "PistonForce Adj" gives plain drive and
                // spindle items and a piston item carrying that result.
                if (finishedResults.TryGetValue("DDrive Adj",
                    out ExecutorResult executorResult))
                {
                    chapter.AddItem(GetWorkflowItem(typeof(DDriveAdjustmentActivity), chapter, false,
                        executorResult));
                }
                else
                {
                    chapter.AddItem(GetWorkflowItem(typeof(DDriveAdjustmentActivity), chapter));
                }

                if (finishedResults.TryGetValue("SpindleComp Adj",
                    out ExecutorResult spindleCompensationResult))
                {
                    // The key is the same for both firmware generations, so a stored result is
                    // attached to whichever activity type the firmware flag selects.
                    chapter.AddItem(GetWorkflowItem(GetSpindleCompensationAdjustmentType(firmwareIsV2AndAbove), chapter,
                        false, spindleCompensationResult));
                }
                else
                {
                    chapter.AddItem(GetWorkflowItem(GetSpindleCompensationAdjustmentType(firmwareIsV2AndAbove), chapter));
                }

                if (finishedResults.TryGetValue("PistonForce Adj",
                    out ExecutorResult pistonForceResult))
                {
                    chapter.AddItem(GetWorkflowItem(GetPistonForceAdjustmentType(firmwareIsV2AndAbove), chapter, false,
                        pistonForceResult));
                }
                else
                {
                    chapter.AddItem(GetWorkflowItem(GetPistonForceAdjustmentType(firmwareIsV2AndAbove), chapter));
                }
            }

            if ((await _moduleManager
                .GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorInterface, cancellationToken))
                .Any())
            {
                // The generator interface item appears only in module-based chapters, never in the
                // fixed four-item list.
                if (finishedResults.TryGetValue("GeneratorElectrode Adj",
                    out ExecutorResult executorResult))
                {
                    chapter.AddItem(GetWorkflowItem(typeof(GeneratorInterfaceAdjustmentActivity), chapter, false,
                        executorResult));
                }
                else
                {
                    chapter.AddItem(GetWorkflowItem(typeof(GeneratorInterfaceAdjustmentActivity), chapter));
                }
            }
        }

        /// <summary>
        /// The token reaches initialization and the module queries, but the firmware check inside
        /// runs with CancellationToken.None and blocks synchronously.
        /// </summary>
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();

            await _moduleManager.Initialize(cancellationToken);
            var chapter = new AquariusMaintenanceChapter();
            chapter.Name = AquariusText.AdjustmentsTitle;

            // The item set matches the result-aware builder, but no earlier results are attached.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DSens, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DSensorAdjustmentActivity), chapter));
            }

            if ((await _moduleManager
                .GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(DDriveAdjustmentActivity), chapter));
                chapter.AddItem(GetWorkflowItem(GetSpindleCompensationAdjustmentType(firmwareIsV2AndAbove), chapter));
                chapter.AddItem(GetWorkflowItem(GetPistonForceAdjustmentType(firmwareIsV2AndAbove), chapter));
            }

            if ((await _moduleManager
                .GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorInterface, cancellationToken))
                .Any())
            {
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorInterfaceAdjustmentActivity), chapter));
            }

            return chapter;
        }

        private bool FirmwareIsV2AndAbove()
        {
            // Each call sends a new request to the checker and blocks until it answers; an
            // exception comes back as an AggregateException through Wait.
            var task = Task.Run(async () => await _firmwareChecker.FirmwareIsV2AndAbove(CancellationToken.None));
            task.Wait();

            return task.Result;
        }

        private Type GetSpindleCompensationAdjustmentType(bool firmwareIsV2AndAbove)
        {
            // For example, true gives SpindleCompensationV2AdjustmentActivity and false gives
            // SpindleCompensationAdjustmentActivity.
            return firmwareIsV2AndAbove
                ? typeof(SpindleCompensationV2AdjustmentActivity)
                : typeof(SpindleCompensationAdjustmentActivity);
        }

        private Type GetPistonForceAdjustmentType(bool firmwareIsV2AndAbove)
        {
            // Same selection rule as for spindle compensation, so both items follow one firmware
            // flag.
            return firmwareIsV2AndAbove ? typeof(PistonForceV2AdjustmentActivity) : typeof(PistonForceAdjustmentActivity);
        }
    }
}
