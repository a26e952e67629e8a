using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The maintenance and load data executables of the Tigris balances (part 008) through the
    /// program, connected over the LAN SICS connector to a simulated modular balance.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class TigrisWorkflowTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        /// <summary>Runs the item of the workflow and answers every point of its checklist with the option of the result.</summary>
        private async Task PassChecklistAsync(WorkflowExecutable workflow, IWorkflowItem item, ExecutorResult result = ExecutorResult.Passed)
        {
            workflow.StartItem(item);
            await _h.WaitIdleAsync();
            var checklist = (ChecklistActivity)_h.Executor.CurrentActivity;
            foreach (var point in checklist.Checklist)
                point.Options.First(o => o.RelatedResult == result).IsChecked = true;
            await checklist.Finish();
            await _h.WaitIdleAsync();
            Assert.Equal(result, item.Result);
        }

        /// <summary>
        /// The Tigris maintenance opens with the analytical cleaning and inspection (door test and
        /// internal weight test after the inspection) and lists its load min-weigh data chapter right
        /// after the service data; the as-found tests wait for the door test.
        /// </summary>
        [Fact]
        public async Task TigrisMaintenanceAddsDoorAndWeightTestsAndTheMinWeighChapterAfterServiceData()
        {
            await ConnectAsync("Tigris", "XP205/A");
            var workflow = (PRIRONOR.Lars3.Balance.TigrisBalances.Workflow.MaintenanceExecutable)await _h.RunExecutableAsync(T + "Workflow.MaintenanceExecutable");

            Assert.IsType<MaintenanceActivity>(_h.Executor.CurrentActivity);
            var chapter = Assert.Single(workflow.Chapters);
            Assert.Equal(new[] { Text.CleaningTitle, Text.InspectionTitle, Text.DoorTestTitle, Text.InternalWeightTestTitle }, chapter.Items.Select(i => i.Name));
            Assert.Equal(new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.LoadMinWeighData, Text.FinalStepsTitle }, workflow.UpcomingChapters);

            await PassChecklistAsync(workflow, chapter.Items[0]);
            Assert.False(workflow.CanStartItem(chapter.Items[2]));
            await PassChecklistAsync(workflow, chapter.Items[1]);

            // The door test follows the inspection; until it has a result the as-found tests stay hidden.
            Assert.True(workflow.CanStartItem(chapter.Items[2]));
            Assert.False(workflow.CanStartItem(chapter.Items[3]));
            Assert.Single(workflow.Chapters);
            Assert.False(workflow.CanFinish);
        }

        /// <summary>
        /// On the X precision balances the maintenance takes the precision cleaning and inspection:
        /// no door test, and the internal weight test may start after a failed inspection too.
        /// </summary>
        [Fact]
        public async Task XPrecisionMaintenanceStartsTheWeightTestAfterAFailedInspection()
        {
            await ConnectAsync("X_Precision", "XP203S");
            var workflow = (PRIRONOR.Lars3.Balance.TigrisBalances.Workflow.MaintenanceExecutable)await _h.RunExecutableAsync(T + "Workflow.MaintenanceExecutable");

            var chapter = Assert.Single(workflow.Chapters);
            Assert.Equal(new[] { Text.CleaningTitle, Text.InspectionTitle, Text.InternalWeightTestTitle }, chapter.Items.Select(i => i.Name));
            await PassChecklistAsync(workflow, chapter.Items[0]);
            Assert.False(workflow.CanStartItem(chapter.Items[2]));
            await PassChecklistAsync(workflow, chapter.Items[1], ExecutorResult.Failed);
            Assert.True(workflow.CanStartItem(chapter.Items[2]));
            Assert.Single(workflow.Chapters);
        }

        /// <summary>
        /// The WXS/WXT maintenance takes the precision cleaning and inspection (no door test); the
        /// load min-weigh data chapter follows the service data only where the module has a
        /// terminal (its bridge model differs from the balance model) and the balance's terminal
        /// check has answered when the chapters are built.
        /// </summary>
        [Theory]
        [InlineData("WXSS205DU", true)]
        [InlineData("WXS205SDU", false)]
        public async Task WxsWxtMaintenanceListsTheMinWeighChapterOnlyWithATerminal(string model, bool hasTerminal)
        {
            await ConnectAsync("WxsWxt", model);
            // The balance keeps the answer of its terminal check; the maintenance reads it when built.
            Assert.Equal(hasTerminal, await ((PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Balance)_h.Resolve<IBalance>()).HasTerminal(CancellationToken.None));
            var workflow = (PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow.MaintenanceExecutable)await _h.RunExecutableAsync(T + "WxsWxt.Workflow.MaintenanceExecutable");

            var chapter = Assert.Single(workflow.Chapters);
            Assert.Equal(new[] { Text.CleaningTitle, Text.InspectionTitle, Text.InternalWeightTestTitle }, chapter.Items.Select(i => i.Name));
            var upcoming = new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.LoadMinWeighData, Text.FinalStepsTitle };
            Assert.Equal(upcoming.Where(c => hasTerminal || c != Text.LoadMinWeighData), workflow.UpcomingChapters);

            // The family's factory builds the as-found test chapter with its own tests.
            var factory = Assert.IsType<PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow.TestChapterFactory>(_h.Resolve<ITestChapterBaseFactory>());
            var tests = factory.CreateTestChapter(TestChapterType.QuickTest).Items;
            Assert.IsType<CertificateWorkflowItem>(tests[0]);
            Assert.Equal(T + "WxsWxt.Test.Repeatability.External.ExternalRepeatabilityTestActivity", ((ActivityWorkflowItem)tests[1]).ActivityType.FullName);
            Assert.Equal(T + "WxsWxt.Test.Sensitivity.ExternalSensitivityTestActivity", ((ActivityWorkflowItem)tests[4]).ActivityType.FullName);
            Assert.Equal(new[] { false, false, false, true }, tests.Skip(1).Select(i => i.IsMandatory));
        }

        /// <summary>
        /// Each family's load data starts with the load cell data; once that is loaded into the
        /// balance, the family's type data can be loaded.
        /// </summary>
        [Theory]
        [InlineData("Tigris", "XP205/A", "Workflow.LoadDataExecutable", LoadDataState.LoadCellData, "TypeData.TypeDataActivity")]
        [InlineData("WxsWxt", "WXSS205DU", "WxsWxt.Workflow.LoadDataExecutable", LoadDataState.LoadCellOnIdle, "WxsWxt.TypeData.TypeDataActivity")]
        [InlineData("X_Precision", "XP203S", "X_Precision.Workflow.LoadDataExecutable", LoadDataState.LoadCellData, "X_Precision.TypeData.TypeDataActivity")]
        public async Task LoadDataLoadsTheLoadCellDataThenOffersTheTypeData(string family, string model, string job, LoadDataState firstState, string typeData)
        {
            await ConnectAsync(family, model);
            var workflow = (PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataExecutable)await _h.RunExecutableAsync(T + job);

            var dashboard = Assert.IsType<LoadDataActivity>(_h.Executor.CurrentActivity);
            Assert.Equal(firstState, dashboard.State);
            Assert.Equal(new IWorkflowItem[] { workflow.LoadCellDataItem, workflow.LoadTypeDataItem }, Assert.Single(workflow.Chapters).Items);
            Assert.Equal(T + typeData, workflow.LoadTypeDataItem.ActivityType.FullName);
            Assert.False(workflow.CanStartItem(workflow.LoadTypeDataItem));

            await LoadCellDataAsync(workflow);
            Assert.Equal(ExecutorResult.Passed, workflow.LoadCellDataItem.Result);
            Assert.Equal(LoadDataState.TypeData, workflow.State);
            Assert.True(workflow.CanStartItem(workflow.LoadTypeDataItem));
            Assert.False(workflow.CanFinish);
        }

        /// <summary>
        /// The WXS/WXT load data can finish once the type data set chosen for the bridge is loaded
        /// into the balance.
        /// </summary>
        [Fact]
        public async Task WxsWxtLoadDataCompletesWithTheTypeDataLoaded()
        {
            const string typeData = "<TypeData><Model Designation=\"WXS205SDU\" PartNumber=\"1\"><TypeDataSet Key=\"KD\" Tdnr=\"1.2.3.4.6\" /></Model>"
                + "<Element Type=\"HW\" Number=\"1\"><Command>M11 60</Command></Element><Element Type=\"ZL\" Number=\"2\"><Command>XP0325 1.0001</Command></Element>"
                + "<Element Type=\"QL\" Number=\"3\"><Command>XP0357 3</Command></Element><Element Type=\"ST\" Number=\"4\"><Command>XM1030 730</Command></Element>"
                + "<Element Type=\"KD\" Number=\"6\"><Command>M37 90</Command></Element></TypeData>";
            await ConnectAsync("WxsWxt", "WXSS205DU", typeDataXml: typeData);
            var workflow = (PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow.LoadDataExecutable)await _h.RunExecutableAsync(T + "WxsWxt.Workflow.LoadDataExecutable");
            await LoadCellDataAsync(workflow);
            // The balance restarted with its new load cell data: the technician connects again.
            Assert.Equal(CoreState.Disconnected, _h.Core.CoreState);
            await _h.Core.ReconnectAsync(CancellationToken.None);
            await _h.WaitIdleAsync();

            workflow.StartItem(workflow.LoadTypeDataItem);
            await _h.WaitIdleAsync();
            var activity = (PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.TypeData.TypeDataActivity)_h.Executor.CurrentActivity;
            await WaitForAsync(() => activity.State == TypeDataActivityState.AwaitingSelection, "read");
            activity.SelectedTypeDataSet = activity.MainTypeDataSets.Single();
            await activity.DownloadSelectedTypeSet();
            activity.Finish();
            await _h.WaitIdleAsync();

            Assert.Equal(new[] { "90" }, _balance.GetSetting("M37"));
            Assert.Equal(ExecutorResult.Passed, workflow.LoadTypeDataItem.Result);
            Assert.Equal(LoadDataState.Completed, workflow.State);
            Assert.True(workflow.CanFinish);
            Assert.False(workflow.CanStartItem(workflow.LoadTypeDataItem));
        }

        /// <summary>
        /// The WXS/WXT adjustment chapter follows the first failed test but the repeatability:
        /// eccentricity brings all adjustments, linearity the linearity and sensitivity ones, and
        /// the sensitivity adjustments are always the internal ones.
        /// </summary>
        [Fact]
        public async Task WxsWxtAdjustmentsCascadeFromTheFirstFailedTest()
        {
            await ConnectAsync("WxsWxt", "WXSS205DU");
            var factory = (PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Workflow.TestChapterFactory)_h.Resolve<ITestChapterBaseFactory>();
            var tests = new Chapter();
            Func<ExecutorResult, ExecutorResult, ExecutorResult, IWorkflowItem[]> testSet = (repeatability, eccentricity, linearity) => new IWorkflowItem[]
            {
                new TestItem(tests, Text.ExternalRepeatabilityTestTitle, repeatability),
                new TestItem(tests, Text.ExternalEccentricityTestTitle, eccentricity),
                new TestItem(tests, Text.LinearityDifferentialTestTitle, linearity),
                new TestItem(tests, Text.ExternalSensitivityTestTitle, ExecutorResult.Passed)
            };
            var sensitivity = new[] { Text.StandardAdjustmentTitle, Text.InternalServiceSensitivityAdjustmentTitle, Text.InternalUserSensitivityAdjustmentTitle };

            Assert.Empty(factory.CreateAdjustmentChapter(testSet(ExecutorResult.Failed, ExecutorResult.Passed, ExecutorResult.Passed)).Items);
            Assert.Equal(new[] { Text.LinearityAdjustmentTitle }.Concat(sensitivity),
                factory.CreateAdjustmentChapter(testSet(ExecutorResult.Failed, ExecutorResult.Passed, ExecutorResult.Failed)).Items.Select(i => i.Name));
            var all = factory.CreateAdjustmentChapter(testSet(ExecutorResult.Passed, ExecutorResult.Failed, ExecutorResult.Failed));
            Assert.Equal(new[] { Text.EccentricityAdjustmentTitle, Text.LinearityAdjustmentTitle }.Concat(sensitivity), all.Items.Select(i => i.Name));
            Assert.Equal(T + "WxsWxt.Adjustment.Eccentricity.EccentricityAdjustmentActivity", ((ActivityWorkflowItem)all.Items[0]).ActivityType.FullName);
            Assert.Equal(T + "Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity", ((ActivityWorkflowItem)all.Items[3]).ActivityType.FullName);
            Assert.Equal(Text.Adjustments, all.Name);
        }

        /// <summary>A test of a test set with its result.</summary>
        private sealed class TestItem : WorkflowItemBase
        {
            private readonly string _name;

            public TestItem(Chapter chapter, string name, ExecutorResult result) : base(chapter)
            {
                _name = name;
                Result = result;
            }

            public override string Name => _name;

            public override PRIRONOR.Lars3.Activity.IActivity Start() => throw new NotSupportedException();
        }
    }
}
