using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The balance maintenance (part 003) through the program, on the simulated XPR205 balance
    /// connected over the LAN SICS connector.
    /// </summary>
    public class MaintenanceWorkflowTests : SicsBalanceTestBase
    {
        public override Task InitializeAsync() => StartConnectedAsync();

        /// <summary>
        /// The maintenance opens with cleaning and inspection; once both checklists passed, the
        /// as-found tests of the balance's test chapter factory follow, and the name of that chapter
        /// leaves the upcoming chapters.
        /// </summary>
        [Fact]
        public async Task MaintenanceShowsTheAsFoundTestsAfterCleaningAndInspection()
        {
            var workflow = (MaintenanceExecutable)await _h.RunExecutableAsync("PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance.MaintenanceExecutable");
            Assert.IsType<MaintenanceActivity>(_h.Executor.CurrentActivity);
            Assert.Equal(Text.CleaningAndInspectionWorkflowTitle, Assert.Single(workflow.Chapters).Name);
            Assert.Equal(new[] { Text.AsFoundTestWorkflowTitle, Text.AsLeftTestWorkflowTitle, Text.ServiceDataWorkflowTitle, Text.FinalStepsTitle }, workflow.UpcomingChapters);

            // The inspection follows the cleaning.
            Assert.False(workflow.CanStartItem(workflow.Chapters[0].Items[1]));
            foreach (var item in workflow.Chapters[0].Items.ToList())
            {
                Assert.True(item.IsNext);
                workflow.StartItem(item);
                await _h.WaitIdleAsync();
                var checklist = (ChecklistActivity)_h.Executor.CurrentActivity;
                foreach (var point in checklist.Checklist)
                    point.Options.First().IsChecked = true;
                await checklist.Finish();
                await _h.WaitIdleAsync();
                Assert.Equal(ExecutorResult.Passed, item.Result);
            }

            Assert.Equal(2, workflow.Chapters.Count);
            Assert.Equal(Text.AsFoundTestWorkflowTitle, workflow.Chapters[1].Name);
            Assert.Equal(new[] { Text.ExternalRepeatabilityTestTitle, Text.ExternalEccentricityTestTitle, Text.LinearityDifferentialTestTitle, Text.ExternalSensitivityTestTitle },
                workflow.Chapters[1].Items.Select(i => i.Name));
            Assert.Equal(Text.AsLeftTestWorkflowTitle, workflow.UpcomingChapters.First());
            // Only the sensitivity test is mandatory in the quick test; it is the next one.
            Assert.True(workflow.Chapters[1].Items.Last().IsNext);
            Assert.False(workflow.CanFinish);
        }
    }
}
