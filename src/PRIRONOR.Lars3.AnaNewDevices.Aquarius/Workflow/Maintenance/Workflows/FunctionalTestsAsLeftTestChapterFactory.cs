/*
 * Builds the single maintenance chapter for the as-left functional tests, filling an
 * AquariusMaintenanceChapter with test activity items through the inherited GetWorkflowItem. There
 * are three routes: a fixed list of six activities, a list rebuilt from the results of a finished
 * run, and a list shaped by the modules defined on the device. In the last two routes, the
 * firmware checker's answer picks which Terminal, DDrive and DPump activity types are used. In the
 * defined-modules route, the module manager is initialized before it is queried and decides which
 * optional module tests appear.
 */
namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using BaseClasses.Workflow;
    using CommonBaseClasses.Data;
    using Lars3.Workflow;
    using Properties;
    using WorkflowBase.Report.CertificateReport;
    using WorkflowBase.Workflow;
    using Workflow;
    using Coulometric.Test.GeneratorElectrode;
    using FirmwareChecker;
    using FunctionalTest.DefineModules.Data;
    using Test.Burette.Workflow;
    using Test.DDrive.Workflow;
    using Test.DPump.Workflow;
    using Test.DSensor.Workflow;
    using Test.MainDevice.Workflow;
    using Test.Terminal;

    /// <summary>
    /// This factory creates the chapter for functional test as left workflow.
    /// </summary>
    /// <seealso cref="Workflow.AquariusBaseTestChapterFactory"/>
    /// <seealso cref="Workflow.IFunctionalTestsAsLeftTestChapterFactory"/>
    public class FunctionalTestsAsLeftTestChapterFactory : AquariusBaseTestChapterFactory, IFunctionalTestsAsLeftTestChapterFactory
    {
        /// <summary>
        /// Source of the defined modules; CreateTestChapterFromDefinedModules initializes it each
        /// time before querying it.
        /// </summary>
        private readonly IFunctionalTestDefinedModuleManager _moduleManager;
        /// <summary>
        /// Asked for the firmware generation once per chapter built from results or from defined
        /// modules.
        /// </summary>
        private readonly IFirmwareChecker _firmwareChecker;

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionalTestsAsLeftTestChapterFactory" /> class.
        /// </summary>
        /// <param name="activityFactory">The activity factory.</param>
        /// <param name="moduleManager">The module manager.</param>
        /// <param name="firmwareChecker">The Firmware Checker</param>
        /// <exception cref="ArgumentNullException">
        /// moduleManager
        /// or
        /// firmwareChecker
        /// </exception>
        public FunctionalTestsAsLeftTestChapterFactory(IActivityFactory activityFactory,
                                                       IFunctionalTestDefinedModuleManager moduleManager,
                                                       IFirmwareChecker firmwareChecker)
            : base(activityFactory)
        {
            // Both dependencies are checked here, so a missing one fails when the factory is
            // constructed rather than at the first chapter build.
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
        /// Creates a test chapter.
        /// </summary>
        /// <param name="testChapterType">Type of the test chapter.</param>
        /// <returns>
        /// Test Chapter
        /// </returns>
        public override Chapter CreateTestChapter(TestChapterType testChapterType)
        {
            var testChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.FunctionalTestsAsLeftWorkflowTitle
            };

            // The items do not depend on testChapterType; each call adds these six in this order
            // and queries no firmware or modules.
            testChapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowTestActivity), testChapter));
            testChapter.AddItem(GetWorkflowItem(typeof(Test.Terminal.TerminalTestActivity), testChapter));
            testChapter.AddItem(GetWorkflowItem(typeof(DDriveWorkflowTestActivity), testChapter));
            testChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), testChapter));
            testChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), testChapter));
            testChapter.AddItem(GetWorkflowItem(typeof(DPumpWorkflowTestActivity), testChapter));

            return testChapter;
        }

        /// <summary>
        /// Creates a test chapter based on the specified finished results.
        /// </summary>
        /// <param name="finishedResults">The finished results.</param>
        /// <returns>
        /// Test Chapter
        /// </returns>
        public override Chapter CreateTestChapter(Dictionary<object, ExecutorResult> finishedResults)
        {
            // Read once before building, so all three firmware-dependent types come from the same
            // answer; this call blocks until the checker replies.
            var firmwareIsV2AndAbove = FirmwareIsV2AndAbove();

            var testChapter = new AquariusMaintenanceChapter
            {
                IsFilteredList = false,
                Name = AquariusText.FunctionalTestsAsLeftWorkflowTitle
            };

            // Shared by every lookup below; each successful TryGetValue overwrites it before it is
            // passed on.
            ExecutorResult executorResult;

            // Keys are fixed strings; a test with no entry is left out, so a dictionary holding
            // only "Burette AsLeft" yields a chapter with just the burette item. The true flag and
            // the stored result travel with each item.
            if (finishedResults.TryGetValue("MainDevice AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowTestActivity), testChapter, true, executorResult));
            }
            if (finishedResults.TryGetValue("Terminal AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(GetTerminalTestType(firmwareIsV2AndAbove), testChapter, true, executorResult));
            }
            if (finishedResults.TryGetValue("DDrive AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), testChapter, true, executorResult));
            }
            if (finishedResults.TryGetValue("Burette AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), testChapter, true, executorResult));
            }
            if (finishedResults.TryGetValue("DSens AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), testChapter, true, executorResult));
            }
            if (finishedResults.TryGetValue("DPump AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), testChapter, true, executorResult));
            }
            // The generator electrode test appears only in this route and the defined-modules
            // route; the fixed list has none.
            if (finishedResults.TryGetValue("GeneratorElectrode AsLeft", out executorResult))
            {
                testChapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestActivity), testChapter, true, executorResult));
            }

            return testChapter;
        }

        /// <summary>
        /// Creates a test chapter from defined modules.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Test Chapter
        /// </returns>
        public async Task<Chapter> CreateTestChapterFromDefinedModules(CancellationToken cancellationToken)
        {
            // Firmware is asked first, then the modules; the same token can cancel either wait.
            var firmwareIsV2AndAbove = await _firmwareChecker.FirmwareIsV2AndAbove(cancellationToken);

            // Must finish before the module-name queries below, which depend on the manager's
            // state.
            await _moduleManager.Initialize(cancellationToken);

            var testChapter = new AquariusMaintenanceChapter
            {
                Name = AquariusText.FunctionalTestsAsLeftWorkflowTitle
            };

            // Main device and terminal tests are added whatever modules are defined.
            testChapter.AddItem(GetWorkflowItem(typeof(MainDeviceWorkflowTestActivity), testChapter));

            testChapter.AddItem(GetWorkflowItem(GetTerminalTestType(firmwareIsV2AndAbove), testChapter));

            // add chapter for defined DDrives
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DDrive, cancellationToken)).Any())
            {
                // Each optional module type is queried afresh; its test is added only when at
                // least one such module is defined, so with no DDrive defined the chapter has no
                // DDrive item.
                testChapter.AddItem(GetWorkflowItem(GetDDriveTestType(firmwareIsV2AndAbove), testChapter));
            }


            // add chapter for defined Burettes
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.Burette, cancellationToken)).Any())
            {
                testChapter.AddItem(GetWorkflowItem(typeof(BuretteWorkflowTestActivity), testChapter));
            }

            // The sensor test is added unconditionally, between the burette and pump checks.
            testChapter.AddItem(GetWorkflowItem(typeof(DSensorWorkflowTestActivity), testChapter));


            // add chapter for defined DPumps
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.DPump, cancellationToken)).Any())
            {
                testChapter.AddItem(GetWorkflowItem(GetDPumpTestType(firmwareIsV2AndAbove), testChapter));
            }


            // add chapter for defined Generator Electrode
            if ((await _moduleManager.GetModuleNamesAndSerialNumbersAsync(ModuleType.GeneratorElectrode, cancellationToken)).Any())
            {
                testChapter.AddItem(GetWorkflowItem(typeof(GeneratorElectrodeTestActivity), testChapter));
            }

            // Item order follows the order of the AddItem calls above.
            return testChapter;
        }

        private bool FirmwareIsV2AndAbove()
        {
            // Task.Run runs the async check on the thread pool without a cancellation token, so
            // its continuations do not need the calling thread to be free.
            var currentItemTask = Task.Run(async () =>
                                           await _firmwareChecker.FirmwareIsV2AndAbove(CancellationToken.None));

            // Blocks the caller until the check ends; a failure of the check surfaces here wrapped
            // in an AggregateException.
            currentItemTask.Wait();

            // The task has already completed after Wait, so reading Result does not block again.
            return currentItemTask.Result;
        }
    }
}
