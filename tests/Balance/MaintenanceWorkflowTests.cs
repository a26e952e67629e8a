using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.Workflow;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The balance maintenance (part 003) through the program, on the simulated XPR205 balance
    /// connected over the LAN SICS connector.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MaintenanceWorkflowTests : SicsBalanceTestBase
    {
        public override Task InitializeAsync() => StartConnectedAsync(null, Specifications());

        /// <summary>Starts the item and passes its checklist (the points that offer an answer).</summary>
        private async Task PassChecklistAsync(MaintenanceExecutable workflow, IWorkflowItem item)
        {
            Assert.True(item.IsNext);
            workflow.StartItem(item);
            await _h.WaitIdleAsync();
            var checklist = (ChecklistActivity)_h.Executor.CurrentActivity;
            foreach (var point in checklist.Checklist.Where(p => p.Options.Any()))
                point.Options.First().IsChecked = true;
            await checklist.Finish();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, item.Result);
        }

        /// <summary>Starts the sensitivity test item and weighs the 100 g test weight.</summary>
        private async Task PassSensitivityTestAsync(MaintenanceExecutable workflow, IWorkflowItem item)
        {
            Assert.True(item.IsNext);
            workflow.StartItem(item);
            await _h.WaitIdleAsync();
            var test = (SensitivityTestBaseActivity)_h.Executor.CurrentActivity;
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings(true);
            await WaitForAsync(() =>
            {
                if (test.State == SensitivityState.AwaitingLoad) _balance.Load = 100m;
                if (test.State == SensitivityState.AwaitingUnload) _balance.Load = 0m;
                if (test.State == SensitivityState.AwaitingEmptyTakeoverRequest || test.State == SensitivityState.AwaitingWeightTakeoverRequest)
                {
                    try { test.TakeWeight(); } catch (InvalidOperationException) { }
                }
                return test.State == SensitivityState.ReadyToFinish;
            }, "tested", 30);
            _balance.Load = 0m;
            test.Finish();
            await run;
            await CompletedAsync(test);
            Assert.Equal(ExecutorResult.Passed, item.Result);
        }

        /// <summary>
        /// The maintenance on the shipped device info opens with cleaning and inspection; once both
        /// checklists passed, the as-found tests of the balance's test chapter factory follow (the
        /// name of that chapter leaves the upcoming chapters), then the as-left tests, the service
        /// date and the final steps, after which it finishes.
        /// </summary>
        [Fact]
        public async Task MaintenanceRunsFromCleaningThroughTheTestsToItsFinish()
        {
            var workflow = (MaintenanceExecutable)await _h.RunExecutableAsync("PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance.MaintenanceExecutable");
            var dashboard = Assert.IsType<MaintenanceActivity>(_h.Executor.CurrentActivity);
            Assert.Equal(Text.CleaningAndInspectionWorkflowTitle, Assert.Single(workflow.Chapters).Name);
            Assert.Equal(new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.FinalStepsTitle }, workflow.UpcomingChapters);

            // The inspection follows the cleaning.
            Assert.False(workflow.CanStartItem(workflow.Chapters[0].Items[1]));
            foreach (var item in workflow.Chapters[0].Items.ToList())
                await PassChecklistAsync(workflow, item);

            Assert.Equal(2, workflow.Chapters.Count);
            Assert.Equal(Text.AsFoundTestWorkflowTitle, workflow.Chapters[1].Name);
            Assert.Equal(new[] { Text.ExternalRepeatabilityTestTitle, Text.ExternalEccentricityTestTitle, Text.LinearityDifferentialTestTitle, Text.ExternalSensitivityTestTitle },
                workflow.Chapters[1].Items.Select(i => i.Name));
            Assert.Equal(Text.AsLeftTestWorkflowTitle, workflow.UpcomingChapters.First());
            // Only the sensitivity test is mandatory in the quick test; it is the next one.
            Assert.False(workflow.CanFinish);
            await PassSensitivityTestAsync(workflow, workflow.Chapters[1].Items.Last());

            Assert.Equal(Text.AsLeftTestWorkflowTitle, workflow.Chapters[2].Name);
            await PassSensitivityTestAsync(workflow, workflow.Chapters[2].Items.Last());

            Assert.Equal(Text.ServiceDataWorkflowTitle, workflow.Chapters[3].Name);
            var serviceDate = workflow.Chapters[3].Items.Single();
            workflow.StartItem(serviceDate);
            await _h.WaitIdleAsync();
            await ((ServiceDateActivity)_h.Executor.CurrentActivity).Finish();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, serviceDate.Result);
            Assert.NotNull(await _h.Resolve<IBalanceMaintenanceInfo>().GetNextServiceDate(default));

            Assert.Equal(Text.FinalStepsTitle, workflow.Chapters.Last().Name);
            await PassChecklistAsync(workflow, workflow.Chapters.Last().Items.Single());
            Assert.True(workflow.CanFinish);

            dashboard.Finish();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, dashboard.Result);
            Assert.NotSame(dashboard, _h.Executor.CurrentActivity);
        }

        /// <summary>
        /// A least-squares linearization whose test weights were never placed: the solver finds no
        /// load and fails, so the run ends in its error and writes nothing to the balance.
        /// </summary>
        [Fact]
        public async Task LeastSquareLinearizationWritesNothingWhenTheSolverFails()
        {
            var activity = (LeastSquareActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare.LeastSquareActivity");
            var viewModel = ViewModel<LeastSquareActivityViewModel>(activity);
            await WaitForAsync(() => activity.ActLeastSquareLinState == LeastSquareLinState.Ready, "service mode");

            while (activity.ActLeastSquareLinState == LeastSquareLinState.Ready
                || activity.ActLeastSquareLinState == LeastSquareLinState.LsLinStarted && activity.ActJobPos < activity.JobCollection.Count)
            {
                var position = activity.ActJobPos;
                viewModel.ProceedCommand.Execute();
                await WaitForAsync(() => activity.ActJobPos > position && activity.ActLeastSquareLinState != LeastSquareLinState.LsLinRunning, "job " + (position + 1), 30);
            }

            Assert.Equal(LeastSquareLinState.Error, activity.ActLeastSquareLinState);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
            // XP0207 keeps the one value the balance had.
            Assert.Equal(new[] { "0", "0" }, Assert.Single(_balance.GetTable("XP0207")));
        }
    }
}
