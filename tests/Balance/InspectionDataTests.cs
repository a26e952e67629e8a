using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Inspection;
using PRIRONOR.Lars3.Balance.Home;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance.InspectionData
{
    /// <summary>
    /// The home, factory language and service provider jobs of the laboratory balance (part 003)
    /// through the program, connected over LAN SICS to a simulated XPR205.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class InspectionDataTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            await StartConnectedAsync();
            // The start screen records the connect once it has read the balance; the jobs' records follow it.
            var home = (HomeActivity)_h.Executor.CurrentActivity;
            await WaitForAsync(() => home.IsUpdated, "start screen updated");
            await WaitForAsync(() => ((RecordService)_h.Resolve<IRecordService>()).LastRecordFile != null, "connect recorded");
        }

        [Fact]
        public async Task HomeActivityRecordsTheDisconnectWhenTheDeviceIsUnloaded()
        {
            var home = Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => home.IsUpdated);
            Assert.True(home.IsUpdated);

            await _h.Core.UnloadDeviceAsync(CancellationToken.None);

            Assert.Contains("Base:Disconnect", _h.LastRecord);
            Assert.Contains(_balance.Settings.SerialNumber, _h.LastRecord);
        }

        /// <summary>
        /// The serial number screen of the XPR205 (a weighing bridge with its terminal) writes
        /// both numbers in service mode from its Proceed and restarts the balance.
        /// </summary>
        [Fact]
        public async Task SerialNumberActivityWritesTheBridgeAndTerminalNumbersFromItsProceed()
        {
            var activity = (SerialNumberActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.SerialNumberActivity");
            var viewModel = ViewModel<SerialNumberActivityViewModel>(activity);
            Assert.True(viewModel.IsModularBalance);
            Assert.Equal(_balance.Settings.SerialNumber, viewModel.CurrentMainSerialNumber);
            Assert.Equal("T" + _balance.Settings.SerialNumber, viewModel.CurrentTerminalSerialNumber);
            Assert.True(viewModel.CanEdit);
            Assert.NotNull(viewModel.Instruction);
            viewModel.MainSerialNumber = "B987654321";
            viewModel.TerminalSerialNumber = "T987654321";

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal("B987654321", _balance.Settings.SerialNumber);
            Assert.Equal("T987654321", _balance.Settings.TerminalSerialNumber);
            Assert.Contains("XP0400", _balance.ReceivedCommands);
        }

        /// <summary>
        /// The marked key-press counter is reset, then the connection drops while the counters are
        /// read again: the record still tells the reset.
        /// </summary>
        [Fact]
        public async Task ClearCounterActivityRecordsTheResetWhenTheConnectionDropsDuringTheRefresh()
        {
            await _h.Core.UnloadDeviceAsync(CancellationToken.None);
            _server.Dispose();
            var server = new DroppingServer(_balance);
            _server = server;
            _server.Start();
            await ConnectAsync();
            var activity = (ClearCounterActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.ClearCounterActivity");
            var viewModel = ViewModel<ClearCounterActivityViewModel>(activity);
            activity.Counters.Single(c => c.Value == "1234").Clear = true;
            server.DropAfter = "XM1043";

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == ClearCounterState.Error, "refresh failed");

            Assert.Contains("\"Balance:TotalKeyPresses\" Value=\"Base:Yes\"", _h.LastRecord);
        }

        /// <summary>The balance's LAN interface, closing the connection once it has answered DropAfter.</summary>
        internal sealed class DroppingServer : SicsBalanceServer
        {
            public DroppingServer(SimulatedBalance balance) : base(balance) { }

            public string DropAfter { get; set; }

            protected override string Answer(string line, out bool closeConnection)
            {
                var answer = base.Answer(line, out closeConnection);
                closeConnection |= line == DropAfter;
                return answer;
            }
        }

        [Fact]
        public async Task FactoryLanguageActivityWritesTheChosenLanguageIntoTheBalance()
        {
            var activity = (FactoryLanguageActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.FactoryLanguageActivity");
            Assert.Equal("English", activity.SelectedLanguage.Name);
            Assert.False(activity.HasUnsavedData);
            activity.SelectedLanguage = activity.SupportedLanguages.Single(l => l.Name == "Deutsch");

            await activity.Finish();
            await _h.WaitIdleAsync();

            Assert.Equal(FactoryLanguageState.Finished, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("XU1000 1", _balance.ReceivedCommands);
            Assert.Equal("Deutsch", (await _h.Resolve<IBalance>().GetFactoryLanguageAsync(default)).Name);
            Assert.Contains("Deutsch", _h.LastRecord);
        }

        [Fact]
        public async Task ServiceProviderActivityWritesTheAddressAndTheTechnicianIntoTheBalance()
        {
            var activity = (ServiceProviderActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.ServiceProviderActivity");
            Assert.Equal("Service provider", activity.Line1);
            Assert.Equal(_h.User.DisplayName, activity.ServiceTechnicianName);
            Assert.Throws<ArgumentException>(() => activity.Line8 = "no mail address");
            Assert.Throws<ArgumentException>(() => activity.Line2 = new string('x', 41));
            activity.Line2 = "Main Street 1";
            activity.Line8 = "service@example.com";
            Assert.True(activity.HasUnsavedData);

            await activity.Finish();
            await _h.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            var maintenance = _h.Resolve<IBalanceMaintenanceInfo>();
            var address = await maintenance.GetServiceProviderAddress(default);
            Assert.Equal(new[] { "Service provider", "Main Street 1" }, address.Take(2));
            Assert.Equal("service@example.com", address[7]);
            Assert.Equal(activity.ServiceTechnicianName, await maintenance.GetServiceTechnicianName(default));
            Assert.Contains("service@example.com", _h.LastRecord);
        }
    }
}
