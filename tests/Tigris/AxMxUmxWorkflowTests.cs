using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.CleaningAndInspection;
using PRIRONOR.Lars3.Balance.Workflow.Configuration;
using PRIRONOR.Lars3.Balance.Workflow.ServiceData;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.Workflow;
using SicsBalance;
using Xunit;
using AxMxUmx = PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The AX/MX/UMX maintenance and load data executables (part 008) through the program, on a
    /// simulated modular balance connected over the LAN SICS connector with the family's device info.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class AxMxUmxWorkflowTests : TigrisTestBase
    {
        private const string W = "PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.Workflow.";

        private static string[] ItemNames(Chapter chapter) => chapter.Items.Select(i => i.Name).ToArray();

        /// <summary>
        /// A model that is not approved: cleaning and inspection hold the door and internal weight
        /// tests (the latter mandatory); load min-weigh is announced right after service data.
        /// </summary>
        [Fact]
        public async Task MaintenanceQueuesLoadMinWeighAfterServiceData()
        {
            await ConnectAsync("AxMxUmx", "AX205");
            var workflow = (AxMxUmx.Workflow.MaintenanceExecutable)await _h.RunExecutableAsync(W + "MaintenanceExecutable");

            Assert.IsType<PRIRONOR.Lars3.Balance.Workflow.Maintenance.MaintenanceActivity>(_h.Executor.CurrentActivity);
            var checklist = Assert.Single(workflow.Chapters);
            Assert.Equal(Text.CleaningAndInspectionWorkflowTitle, checklist.Name);
            Assert.Equal(4, checklist.Items.Count);
            Assert.Equal(Text.DoorTestTitle, checklist.Items[2].Name);
            Assert.True(checklist.Items[3].IsMandatory);
            Assert.Equal(new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.LoadMinWeighData, Text.FinalStepsTitle },
                workflow.UpcomingChapters);
            // The door test waits on the inspection.
            Assert.False(workflow.CanStartItem(checklist.Items[2]));
            Assert.Empty(_h.Errors);
        }

        /// <summary>An approved model has no service data: load min-weigh follows the as-left tests.</summary>
        [Fact]
        public async Task ApprovedModelMaintenanceDropsServiceData()
        {
            await ConnectAsync("AxMxUmx", "AX205/A");
            var workflow = (AxMxUmx.Workflow.MaintenanceExecutable)await _h.RunExecutableAsync(W + "MaintenanceExecutable");

            Assert.Equal(new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.LoadMinWeighData, Text.FinalStepsTitle },
                workflow.UpcomingChapters);
            Assert.False(workflow.Chapters[0].Items[3].IsMandatory);
        }

        /// <summary>
        /// The mass comparator maintenance, driven from its dashboard's screen: once cleaning,
        /// inspection, door test and (mandatory but on approved models) internal weight test
        /// passed, the mass comparator as-found tests follow (the ABA repeatability test is
        /// mandatory), then the as-left tests headed by the certificate, the service date (not on
        /// approved models) and the final steps, whose record is the last it files; then it finishes.
        /// </summary>
        [Theory]
        [InlineData("AX205", false)]
        [InlineData("AX205/A", true)]
        public async Task McMaintenanceRunsFromCleaningThroughTheMassComparatorTestsToItsFinish(string model, bool approved)
        {
            await ConnectAsync("AxMxUmx", model, specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            var workflow = (AxMxUmx.Workflow.MC.McMaintenanceExecutable)await _h.RunExecutableAsync(W + "MC.McMaintenanceExecutable");

            Assert.Equal(Text.MaintenanceMcWorkflowTitle, workflow.Name);
            Assert.IsType<PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance.McMaintenanceActivity>(_h.Executor.CurrentActivity);
            var upcoming = new[] { Text.AsFoundTestMCWorkflowTitle, Text.AsLeftTestMCWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.FinalStepsTitle };
            Assert.Equal(upcoming.Where(c => !approved || c != Text.ServiceDataWorkflowTitle), workflow.UpcomingChapters);
            // Each item started from the dashboard's screen.
            var dashboard = ViewModel<PRIRONOR.Lars3.Balance.BaseClasses.TestBaseActivityViewModel>(_h.Executor.CurrentActivity);
            async Task<T> StartAsync<T>(IWorkflowItem item)
            {
                Assert.True(item.IsNext);
                Assert.True(dashboard.StartItemCommand.CanExecute(item));
                dashboard.StartItemCommand.Execute(item);
                await _h.WaitIdleAsync();
                return (T)_h.Executor.CurrentActivity;
            }
            async Task PassChecklistAsync(IWorkflowItem item)
            {
                var checklist = await StartAsync<ChecklistActivity>(item);
                await ProgramHarness.ActivatedAsync(checklist);
                var screen = ViewModel<ChecklistActivityViewModel>(checklist);
                foreach (var point in checklist.Checklist.Where(p => p.Options.Any()))
                    point.Options.First().IsChecked = true;
                Assert.True(screen.ProceedCommand.CanExecute());
                screen.ProceedCommand.Execute();
                await CompletedAsync(checklist);
                Assert.Equal(ExecutorResult.Passed, item.Result);
            }
            async Task PassAbaTestAsync(IWorkflowItem item)
            {
                var test = await StartAsync<RepeatabilityAbaBaseTestActivity>(item);
                await ProgramHarness.ActivatedAsync(test);
                var screen = ViewModel<RepeatabilityAbaBaseTestActivityViewModel>(test);
                screen.ProceedCommand.Execute();
                await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "settings confirmed");
                screen.ProceedCommand.Execute();
                await WaitForAsync(() =>
                {
                    if (test.State == RepeatabilityState.AwaitingTestWeightLoad) _balance.Load = 100m;
                    else if (test.State == RepeatabilityState.AwaitingTestWeightUnload) _balance.Load = 0m;
                    return test.State == RepeatabilityState.ReadyToFinish;
                }, "cycles", 120);
                _balance.Load = 0m;
                screen.ProceedCommand.Execute();
                await CompletedAsync(test);
                Assert.Equal(ExecutorResult.Passed, item.Result);
            }

            foreach (var item in workflow.Chapters[0].Items.Where(i => i.IsMandatory).ToList())
                await PassChecklistAsync(item);

            Assert.Equal(2, workflow.Chapters.Count);
            Assert.Equal(Text.AsFoundTestMCWorkflowTitle, workflow.Chapters[1].Name);
            Assert.Equal(new[] { Text.RepeatabilityABAextMCTestTitle, Text.ExternalEccentricityTestTitle, Text.LinearityDifferentialTestTitle, Text.ExternalSensitivityTestTitle },
                ItemNames(workflow.Chapters[1]));
            Assert.Equal(upcoming.Skip(1).Where(c => !approved || c != Text.ServiceDataWorkflowTitle), workflow.UpcomingChapters);
            await PassAbaTestAsync(workflow.Chapters[1].Items[0]);

            // The as-left tests, headed by the certificate the technician answers on the dashboard.
            Assert.Equal(Text.AsLeftTestMCWorkflowTitle, workflow.Chapters[2].Name);
            var certificate = Assert.IsType<CertificateWorkflowItem>(workflow.Chapters[2].Items[0]);
            certificate.CertificatePerformed = true;
            await PassAbaTestAsync(workflow.Chapters[2].Items[1]);

            if (!approved)
            {
                Assert.Equal(Text.ServiceDataWorkflowTitle, workflow.Chapters[3].Name);
                var serviceDate = await StartAsync<ServiceDateActivity>(workflow.Chapters[3].Items.Single());
                await ProgramHarness.ActivatedAsync(serviceDate);
                ViewModel<ServiceDateActivityViewModel>(serviceDate).ProceedCommand.Execute();
                await CompletedAsync(serviceDate);
                Assert.True(certificate.IsFinal);
            }

            Assert.Equal(Text.FinalStepsTitle, workflow.Chapters.Last().Name);
            Assert.Empty(workflow.UpcomingChapters);
            await PassChecklistAsync(workflow.Chapters.Last().Items.Single());
            Assert.Contains("FinalStepsActivity", _h.LastRecord);
            Assert.True(dashboard.FinishCommand.CanExecute());
            dashboard.FinishCommand.Execute();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, workflow.Result);
            Assert.Empty(_h.Errors);
        }

        /// <summary>
        /// Load data: load cell data first, then the type data of the AX model (its bridge and
        /// terminal carry the model designation); it can finish once the type data passed.
        /// </summary>
        [Fact]
        public async Task LoadDataLoadsTheLoadCellDataThenTheTypeDataOfTheModel()
        {
            const string typeData = "<TypeData><Model Designation=\"AX205\" PartNumber=\"1\"><TypeDataSet Key=\"KD\" Tdnr=\"1.2.3.4.6\" /></Model>"
                + "<Element Type=\"HW\" Number=\"1\"><Command>M11 60</Command></Element><Element Type=\"ZL\" Number=\"2\"><Command>XP0325 1.0001</Command></Element>"
                + "<Element Type=\"QL\" Number=\"3\"><Command>XP0357 3</Command></Element><Element Type=\"ST\" Number=\"4\"><Command>XM1030 730</Command></Element>"
                + "<Element Type=\"KD\" Number=\"6\"><Command>M37 90</Command></Element></TypeData>";
            await ConnectAsync("AxMxUmx", "AX205", typeDataXml: typeData);
            var workflow = (AxMxUmx.Workflow.LoadDataExecutable)await _h.RunExecutableAsync(W + "LoadDataExecutable");

            Assert.IsType<LoadDataActivity>(_h.Executor.CurrentActivity);
            Assert.Equal(LoadDataState.LoadCellData, workflow.State);
            Assert.Equal(new[] { Text.LoadCellData, Text.TypeDataTitle }, ItemNames(Assert.Single(workflow.Chapters)));
            Assert.False(workflow.CanStartItem(workflow.LoadTypeDataItem));
            await LoadCellDataAsync(workflow);
            // The balance restarted with its new load cell data: the technician connects again.
            Assert.Equal(CoreState.Disconnected, _h.Core.CoreState);
            await _h.Core.ReconnectAsync(CancellationToken.None);
            await _h.WaitIdleAsync();

            workflow.StartItem(workflow.LoadTypeDataItem);
            await _h.WaitIdleAsync();
            var activity = Assert.IsType<PRIRONOR.Lars3.Balance.TigrisBalances.TypeData.TypeDataActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => activity.State == TypeDataActivityState.AwaitingSelection, "read");
            Assert.Equal("AX205", activity.MainModel.Designation);
            activity.SelectedTypeDataSet = activity.MainTypeDataSets.Single();
            await activity.DownloadSelectedTypeSet();
            activity.Finish();
            await _h.WaitIdleAsync();

            Assert.Equal(new[] { "90" }, _balance.GetSetting("M37"));
            Assert.Equal(new[] { "AX205" }, _balance.GetSetting("XP0301"));
            Assert.Equal(new[] { "1.2.3.4.6" }, _balance.GetSetting("XP0303"));
            Assert.Equal(ExecutorResult.Passed, workflow.LoadTypeDataItem.Result);
            Assert.Equal(LoadDataState.Completed, workflow.State);
            Assert.True(workflow.CanFinish);
        }

        /// <summary>
        /// The family's service data sub-workflow: only the service date, which can be rerun until it
        /// passed; writing the dates lets the workflow finish.
        /// </summary>
        [Fact]
        public async Task ServiceDataFinishesOnceTheServiceDateIsWritten()
        {
            await ConnectAsync("AxMxUmx", "AX205");
            var serviceData = Assert.IsType<AxMxUmx.Workflow.ServiceDataWorkflow>(_h.Resolve<IServiceDataWorkflow>());
            Assert.IsType<AxMxUmx.Workflow.CleaningAndInspectionAnalyticalWorkflow>(_h.Resolve<ICleaningAndInspectionWorkflow>());
            await serviceData.InitializeAsync();
            var item = Assert.Single(Assert.Single(serviceData.Chapters).Items);
            Assert.True(serviceData.CanStartItem(item));
            Assert.Throws<InvalidOperationException>(() => serviceData.CanStartItem(new ActivityWorkflowItem(_h.Resolve<IActivityFactory>(), typeof(ServiceDateActivity), new Chapter())));

            var completed = 0;
            serviceData.Completed += (s, e) => completed++;
            var activity = (ServiceDateActivity)item.Start();
            await activity.InitializeAsync();
            await activity.ActivateAsync();
            await activity.ActivatedAsync();
            await activity.Finish();

            Assert.Equal(ExecutorResult.Passed, item.Result);
            Assert.Equal(1, completed);
            Assert.True(serviceData.CanFinish);
            Assert.False(serviceData.CanStartItem(item));
            Assert.Equal(DateTime.Today, await _h.Resolve<IBalanceMaintenanceInfo>().GetLastServiceDate(default));
        }
    }
}
