using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The balance jobs (parts 003 and 018) through the program: the core connects over the LAN SICS
    /// connector to a simulated XPR205 balance, then each activity runs through the executor.
    /// </summary>
    public class BalanceTests : IAsyncLifetime
    {
        private readonly ProgramHarness _h = new ProgramHarness();
        private SimulatedBalance _balance;
        private SicsBalanceServer _server;

        public async Task InitializeAsync()
        {
            _balance = new SimulatedBalance(new SimulatedBalanceSettings());
            _server = new SicsBalanceServer(_balance);
            _server.Start();
            _h.AddDevice(_balance.Settings.Model, _balance.Settings.SerialNumber, "Balance");
            await _h.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server.Dispose();
            _h.Dispose();
        }

        private async Task ConnectAsync()
        {
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, connector);
            await _h.WaitIdleAsync();
        }

        [Fact]
        public async Task ConnectsOverLanAndReadsTheServiceDataOverSics()
        {
            await ConnectAsync();

            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            var maintenance = _h.Resolve<IBalanceMaintenanceInfo>();
            var date = new DateTime(2024, 5, 17);
            await maintenance.SetLastServiceDate(date, default);
            await maintenance.SetServiceTechnicianName("Jane Doe", default);
            Assert.Equal(date, await maintenance.GetLastServiceDate(default));
            Assert.Null(await maintenance.GetNextServiceDate(default));
            Assert.Equal("Jane Doe", await maintenance.GetServiceTechnicianName(default));
        }

        [Fact]
        public async Task ServiceDateActivityWritesTodayAndTheProposedNextDateIntoTheBalance()
        {
            await ConnectAsync();
            var activity = (ServiceDateActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.ServiceDateActivity");
            Assert.Equal(ServiceDateActivityState.ReadyState, activity.State);
            // The proposal: the last day of the month one year ahead.
            var next = DateTime.Today.AddYears(1);
            next = new DateTime(next.Year, next.Month, DateTime.DaysInMonth(next.Year, next.Month));
            Assert.Equal(next, activity.NextServiceDate);

            await activity.Finish();
            await _h.WaitIdleAsync();

            var maintenance = _h.Resolve<IBalanceMaintenanceInfo>();
            Assert.Equal(DateTime.Today, await maintenance.GetLastServiceDate(default));
            Assert.Equal(next, await maintenance.GetNextServiceDate(default));
            Assert.Contains(next.ToShortDateString(), _h.LastRecord);
        }
    }
}
