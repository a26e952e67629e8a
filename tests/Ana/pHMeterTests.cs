using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Ana.pHMeter.Home;
using PRIRONOR.Lars3.Ana.pHMeter.Inspection;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Ana
{
    /// <summary>
    /// The pH meter jobs run through the program: the core connects over LAN to a simulated SICS instrument,
    /// the home activity starts on connect, the inspection activities are started by name and their prompts
    /// answered.
    /// </summary>
    public class pHMeterTests : IAsyncLifetime, IDisposable
    {
        internal const string Serial = "PH00000042";
        private readonly ProgramHarness _program = new ProgramHarness();
        private SicsBalanceServer _instrument;

        private SimulatedBalance Meter => _instrument.Balance;

        public async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = "pHMeter", SerialNumber = Serial, SettlingReadings = 0 };
            settings.FactorySettings["XM1001"] = new[] { "3", "2", "2025" };
            _instrument = new SicsBalanceServer(new SimulatedBalance(settings));
            _instrument.Start();
            await ConnectAsync(_program, _instrument);
        }

        internal static async Task ConnectAsync(ProgramHarness program, SicsBalanceServer instrument)
        {
            program.AddDevice("pHMeter", Serial, "pH");
            await program.StartAsync();
            var lan = program.Core.Connectors.OfType<LanSicsConnector>().Single();
            var configuration = (LanSicsConfiguration)lan.Configuration;
            configuration.Host = instrument.Host;
            configuration.Port = instrument.Port;
            await program.Core.ConnectAsync(CancellationToken.None, lan);
            await program.WaitIdleAsync();
        }

        public async Task DisposeAsync()
        {
            await _program.Core.Shutdown();
            _program.Dispose();
            _instrument.Dispose();
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _program.Dispose();

        [Fact]
        public void HomeSwitchesToUserModeAndRecordsTheInstrument()
        {
            var home = Assert.IsType<HomeActivity>(_program.Executor.CurrentActivity);

            Assert.True(home.IsUpdated);
            Assert.Equal(1, Meter.Mode);
            Assert.Equal(Serial, home.Device.SerialNumber);
            Assert.Equal("FC-7", home.Device.ClusterID);
            Assert.Equal(new DateTime(2025, 2, 3), home.Device.LastServiceDate);
            Assert.Contains("Value=\"" + Serial + "\"", _program.LastRecord);
            Assert.Contains("Base:Connect", _program.LastRecord);
        }

        [Fact]
        public async Task SerialNumberIsWrittenToTheInstrument()
        {
            var step = (SerialNumberActivity)await _program.RunActivityAsync(typeof(SerialNumberActivity).FullName);
            var viewModel = (SerialNumberActivityViewModel)new ViewModelLocator(_program.Core).ResolveViewModel(step);
            Assert.Equal(Serial, viewModel.CurrentMainSerialNumber);
            Assert.NotNull(viewModel.Instruction);
            viewModel.MainSerialNumber = "PH00000043";

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            for (var i = 0; i < 500 && step.Result == ExecutorResult.NotAvailable; i++)
                await Task.Delay(20);
            await _program.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal("PH00000043", Meter.Settings.SerialNumber);
            Assert.Contains("PH00000043", _program.LastRecord);
        }

        [Fact]
        public async Task ServiceDatesAreWrittenToTheInstrumentAndRecorded()
        {
            var step = (ServiceDateActivity)await _program.RunActivityAsync(typeof(ServiceDateActivity).FullName);
            Assert.Equal(DateTime.Today, step.LastServiceDate);
            step.NextServiceDate = DateTime.Today.AddMonths(6);

            await step.Finish();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            var today = DateTime.Today;
            Assert.Equal(new[] { today.Day.ToString(), today.Month.ToString(), today.Year.ToString() }, Meter.GetSetting("XM1001"));
            Assert.Equal(DateTime.Today.AddMonths(6).Year.ToString(), Meter.GetSetting("XM1002")[2]);
            Assert.Contains("Balance:NextServiceDate", _program.LastRecord);
        }
    }

    /// <summary>
    /// The home activity on an instrument of its own (a second program beside the one of pHMeterTests
    /// would keep the tests that run alone waiting).
    /// </summary>
    public class pHMeterInstrumentListTests
    {
        [Fact]
        public async Task HomeIsNotUpdatedWhenTheInstrumentListBreaksOffMidway()
        {
            // The instrument's I14 line of the software versions (3) comes without its value.
            var settings = new SimulatedBalanceSettings { Model = "pHMeter", SerialNumber = pHMeterTests.Serial, SettlingReadings = 0 };
            settings.FactoryTables.Add(new IndexedSetting("I14", 1, new[] { "0", "1", "Balance" }, new[] { "1", "1", "pHMeter" }, new[] { "2", "1", "pHMeter" }, new[] { "3", "1" }));
            using var instrument = new SicsBalanceServer(new SimulatedBalance(settings));
            instrument.Start();
            using var program = new ProgramHarness();
            await pHMeterTests.ConnectAsync(program, instrument);

            Assert.False(Assert.IsType<HomeActivity>(program.Executor.CurrentActivity).IsUpdated);
            await program.Core.Shutdown();
        }
    }
}
