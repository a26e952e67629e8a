/*
 * Builds the workflow chapters for the single-module functional test report.
 * CreateTestChapterFromDefinedModules first asks the firmware checker whether firmware is V2 or
 * newer, then initializes the defined-module manager. It then queries the manager once per module
 * type and appends one test item for each type that has at least one defined module, in the fixed
 * order terminal, D-Drive, D-Sensor, burette, generator electrode, D-Pump. The firmware answer
 * selects the terminal, D-Drive and D-Pump activity types, and a defined D-Drive suppresses the
 * burette test. CreateCreateReportChapter wraps the report-creation activity in a chapter of its
 * own.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.CreateReport;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.FunctionalTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Coulometric.Test.GeneratorElectrode.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.FirmwareChecker;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Burette.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.DSensor.Workflow;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.Terminal.Workflow.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Test.TerminalV2.SingleModule;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.FunctionalTest.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.SingleModule.FunctionalTest.Report.FunctionalTestReport.Data
{
    public class FunctionalTestsTestChapterFactory : FunctionalTestsBaseTestChapterFactory, IFunctionalTestsTestChapterFactory
    {
        /// <summary>
        /// Also handed to the base constructor; in this class it is used only to look up the report
        /// chapter's display name.
        /// </summary>
        private readonly IActivityFactory _activityFactory;
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        private readonly IFirmwareChecker _firmwareChecker;

        public FunctionalTestsTestChapterFactory(IActivityFactory activityFactory,
            IFunctionalTestDefinedModuleManager moduleManager, IFirmwareChecker firmwareChecker)
            : base(activityFactory)
        {
            // Fails at construction time rather than at the first awaited call in
            // CreateTestChapterFromDefinedModules.
            if (moduleManager == null) throw new System.ArgumentNullException("moduleManager");

            _activityFactory = activityFactory;
            _moduleManager = moduleManager;
            _firmwareChecker = firmwareChecker;
        }

        /// <summary>
        /// The chapter type argument is not read; each call returns a new chapter that carries only
        /// the functional-tests title and has no items.
        /// </summary>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            return new AquariusChapter
            {
                Name = AquariusText.FunctionalTestsTitle
            };
        }

        public override async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Read once, before the module manager is initialized; this one result decides the
            // version-specific activity types chosen below.
            bool firmwareIsV2AndAbove = await _firmwareChecker.FirmwareIsV2AndAbove(cancellationToken);
            // Awaited before any of the per-type queries below, so those queries run against an
            // initialized manager.
            await _moduleManager.Initialize(cancellationToken);

            AquariusChapter chapter = new AquariusChapter();
            chapter.Name = AquariusText.FunctionalTestsTitle;

            // Set only when a D-Drive item is added. The burette check reads it, so the D-Drive
            // block must stay ahead of the burette block.
            bool isDDriveSelected = false;

            // Any() only tests for at least one entry, so two terminals still yield a single item.
            // Firmware V2 or newer gives TerminalV2TestActivity; older firmware gives
            // TerminalTestActivity.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Terminal, cancellationToken)).Any())
            {
                chapter.AddItem(GetWorkflowItem(
                    firmwareIsV2AndAbove
                        ? typeof(TerminalV2TestActivity)
                        : typeof(TerminalTestActivity),
                    chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                // D-Drive
                chapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), chapter));
                isDDriveSelected = true;
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DSens, cancellationToken)).Any())
            {
                // D-Sensor
                chapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), chapter));
            }

            // The burette query is evaluated first and runs in every case. The item is added only
            // when burettes are defined and no D-Drive was added: for example, one D-Drive plus
            // one burette yields only the D-Drive item.
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any()
                && isDDriveSelected == false)
            {
                // Burette
                chapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                // Coulogen
                chapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestSingleModuleActivity), chapter));
            }

            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                // D-Pump
                chapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), chapter));
            }

            // When no module type has a defined module, the chapter comes back with its title and
            // no items.
            return chapter;
        }

        public override Chapter CreateCreateReportChapter()
        {
            // The chapter takes its name from the activity factory's display name for
            // CreateReportActivity and holds exactly one item, for that activity.
            Type bActivityType = typeof(CreateReportActivity);
            AquariusChapter chapter = new AquariusChapter();
            chapter.Name = _activityFactory.GetActivityDisplayName(bActivityType);
            chapter.AddItem(GetWorkflowItem(bActivityType, chapter));
            return chapter;
        }
    }
}
