using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Balance.Workflow.Maintenance;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The balance maintenance (part 003) through the program, on the simulated XPR205 balance
    /// connected over the LAN SICS connector.
    /// </summary>
    public class MaintenanceWorkflowTests : IAsyncLifetime
    {
        private readonly ProgramHarness _h = new ProgramHarness();
        private SimulatedBalance _balance;
        private SicsBalanceServer _server;

        public async Task InitializeAsync()
        {
            _balance = new SimulatedBalance();
            _server = new SicsBalanceServer(_balance);
            _server.Start();
            _h.AddDevice(_balance.Settings.Model, _balance.Settings.SerialNumber, "Balance");
            await _h.StartAsync();
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, connector);
            await _h.WaitIdleAsync();
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server.Dispose();
            _h.Dispose();
        }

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
