using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Peripherals.Ql3PumpModule;
using PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Testing.TestingBalanceUserInterface;
using PRIRONOR.Lars3.Tests.Harness;
using Ql3Pump;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Ql3Pump
{
    /// <summary>
    /// The Ql3 pump module jobs through the program: the core connects over the LAN SICS connector to
    /// a simulated pump, each activity runs through the executor. The pump test waits in real time
    /// (its block waits are fixed in the code, 87 s in all), so its first step is run.
    /// </summary>
    public class Ql3PumpTests : IAsyncLifetime, IDisposable
    {
        private const string Ns = "PRIRONOR.Lars3.Peripherals.Ql3PumpModule.";
        private readonly ProgramHarness _h = new ProgramHarness();
        private readonly SimulatedQl3Pump _pump = new SimulatedQl3Pump();
        private Ql3PumpServer _server;

        public async Task InitializeAsync()
        {
            _server = new Ql3PumpServer(_pump);
            _server.Start();
            _h.AddDevice(_pump.Settings.Model, _pump.Settings.SerialNumber, "Pump");
            await _h.StartAsync();
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var configuration = (LanSicsConfiguration)connector.Configuration;
            configuration.Host = _server.Host;
            configuration.Port = _server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, connector);
            await _h.WaitIdleAsync();
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server.Dispose();
            _h.Dispose();
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _h.Dispose();

        private static async Task WaitFor(Func<bool> condition, int seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); !condition(); await Task.Delay(100))
                Assert.True(DateTime.UtcNow < end, "timed out");
        }

        [Fact]
        public async Task PumpTestReachesTheFirstPressureAndTheAnsweredChecklistIsRecorded()
        {
            var test = (Ql3PumpModuleTestActivity)await _h.RunActivityAsync(Ns + "Ql3PumpModuleTestActivity");
            Assert.Equal(Ql3PumpModuleTestState.InPreparationState, test.Ql3PumpModuleTestState);
            test.Proceed();

            var sequence = test.TestSequence();
            await WaitFor(() => test.PumpTestStepResults[0].Status != VerificationStatus.NotChecked, 15);
            await test.StopTestSequence();
            await sequence;

            Assert.Equal("Pressure: 0.3 bar", test.PumpTestStepResults[0].IdentifierText);
            Assert.Equal(VerificationStatus.Passed, test.PumpTestStepResults[0].Status);
            Assert.Contains(_pump.ReceivedCommands, c => c.StartsWith("XM0045") && c.TrimEnd().EndsWith("0.3"));
            // A test stopped by the user records no result; the technician answers the item.
            Assert.Equal(Ql3PumpModuleTestState.CancelledState, test.Ql3PumpModuleTestState);
            Assert.DoesNotContain(test.Checklist.Single().Options, o => o.IsChecked);
            test.Checklist.Single().Options.First(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            await test.Finish();

            Assert.Equal(ExecutorResult.Passed, test.Result);
            Assert.False(_pump.IsRunning);
            Assert.Contains(Ns + "Ql3PumpModuleTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task LeakFailsThePumpTestAtTheFirstStep()
        {
            _pump.LeakRate = 0.01m;
            var test = (Ql3PumpModuleTestActivity)await _h.RunActivityAsync(Ns + "Ql3PumpModuleTestActivity");
            test.Proceed();

            await test.TestSequence().WaitAsync(TimeSpan.FromSeconds(20));

            Assert.Equal(Ql3PumpModuleTestState.TestFailedState, test.Ql3PumpModuleTestState);
            Assert.All(test.PumpTestStepResults, r => Assert.Equal(VerificationStatus.NotChecked, r.Status));
            Assert.Equal(SimulatedQl3Pump.StatusLeakage, _pump.Status);
            await test.Finish();
            Assert.Equal(ExecutorResult.Failed, test.Result);
        }

        [Fact]
        public async Task SerialNumberIsWrittenToThePumpAndRecorded()
        {
            var activity = (SerialNumberActivity)await _h.RunActivityAsync(Ns + "SerialNumber.SerialNumberActivity");
            Assert.Equal(_pump.Settings.SerialNumber, activity.CurrentDeviceSerialNumber);

            activity.NewDeviceSerialNumber = "P000099999";
            await activity.Finish();

            Assert.Equal(SerialNumberState.Finished, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal("P000099999", _pump.SerialNumber);
            Assert.Contains("P000099999", _h.LastRecord);
        }

        [Fact]
        public async Task SerialNumberWithOtherCharactersIsRefused()
        {
            var activity = (SerialNumberActivity)await _h.RunActivityAsync(Ns + "SerialNumber.SerialNumberActivity");

            Assert.Throws<ArgumentException>(() => activity.NewDeviceSerialNumber = "P0000/9999");

            Assert.Equal(_pump.Settings.SerialNumber, activity.NewDeviceSerialNumber);
            Assert.DoesNotContain(_pump.ReceivedCommands, c => c.StartsWith("XP0304"));
        }
    }
}
