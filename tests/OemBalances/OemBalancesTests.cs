using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;
using Pfk = PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment;
using Seldevex = PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX;

namespace PRIRONOR.Lars3.Tests.OemBalances
{
    /// <summary>
    /// The OEM balances (part 020) through the program: the core connects over the LAN SICS
    /// connector to a simulated balance of the family's model, loads the family's device info and
    /// runs its jobs through the executor.
    /// </summary>
    public class OemBalancesTests : IAsyncLifetime
    {
        private readonly ProgramHarness _h = new ProgramHarness();
        private SimulatedBalance _balance;
        private SicsBalanceServer _server;

        public Task InitializeAsync() => _h.StartAsync();

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server?.Dispose();
            _h.Dispose();
        }

        /// <summary>A balance of the model known to the DSM with its test specifications.</summary>
        private async Task ConnectAsync(string model)
        {
            _balance = new SimulatedBalance(new SimulatedBalanceSettings { Model = model, SerialNumber = "B0200" + model, SensitivityErrorPpm = 25m });
            _server = new SicsBalanceServer(_balance);
            _server.Start();
            var device = _h.AddDevice(model, _balance.Settings.SerialNumber, "Balance");
            device.WeighingData = new DeviceConfigurationWeighing { Capacity1 = 220m, D1 = 0.0001m, UnitOfMeasure = "g" };
            _h.Dsm.AddModelWeighingConfiguration(model, "", new ConfigurationWeighing
            {
                Eccentricity = new ConfigurationEccentricity { ReferenceWeight = 100m, Tolerance = 0.0003m },
                Repeatability = new ConfigurationRepeatability { ReferenceWeight = 100m, Tolerance = 0.0002m, Points = 3 },
                Sensitivity = new ConfigurationSensitivity { ReferenceWeight = 100m, Tolerance = 0.0005m, WeightClass = "E2" },
                Linearity = new ConfigurationLinearity { ReferenceWeight = 100m, Tolerance = 0.0005m, MaxCap = 200m }
            });
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, connector);
            await _h.WaitIdleAsync();
            Assert.True(_h.Core.CoreState == CoreState.Connected, _h.Core.CoreState + " " + string.Join(" | ", _h.Errors.Select(e => e.ToString())));
        }

        private static async Task WaitForAsync(Func<bool> condition, string what, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException(what);
                await Task.Delay(20);
            }
        }

        [Fact]
        public async Task PfkStandardAdjustmentWaitsForTheOperatorAtTheWeightStep()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard.StandardAdjustmentActivity");
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.IsWaitingToContinue, "step");
            Assert.Equal(StandardAdjustmentState.WaitingForStandardWeight, adjustment.State);

            adjustment.Continue();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "adjusted");

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0620 1", _balance.ReceivedCommands);
            Assert.Contains("XP0623 2 100", _balance.ReceivedCommands);
            Assert.Contains("XP0623 C", _balance.ReceivedCommands);
            adjustment.Finish();
            await run;
            Assert.Contains("StandardAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PfkLinearityAdjustmentContinuesAtEachWeightChange()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Linearity.LinearityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity.LinearityAdjustmentActivity");
            // Its activation reads the built-in weights after the executor is idle.
            await WaitForAsync(() => adjustment.State == LinearityState.AwaitingStart, "activated");
            await Task.Delay(100);
            var run = adjustment.StartAsync();
            var continues = 0;
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue && continues < 10) { continues++; adjustment.Continue(); }
                return adjustment.State == LinearityState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Equal(4, _balance.ReceivedCommands.Count(c => c == "XP0632 C"));
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0632 3 100"));
            Assert.Equal(50m, Math.Round(adjustment.TestWeight.Gram, 2));
            adjustment.Finish();
            await run;
            Assert.Contains("LinearityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PfkExternalServiceSensitivityAdjustmentContinuesAtLoadAndUnload()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity");
            var run = adjustment.StartAsync();
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue) adjustment.Continue();
                return adjustment.State == SensitivityAdjustmentState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0620 1", _balance.ReceivedCommands);
            Assert.Contains("XP0624 100", _balance.ReceivedCommands);
            Assert.Equal(2, _balance.ReceivedCommands.Count(c => c == "XP0624 C"));
            adjustment.Finish();
            await run;
            Assert.Contains("ExternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PfkExternalUserSensitivityAdjustmentAsksForTheWeightAndTheEmptyPan()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity");
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.IsWaitingToContinue, "weight step");
            Assert.Equal(SensitivityAdjustmentState.WaitingForStandardWeight, adjustment.State);
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue) adjustment.Continue();
                return adjustment.State == SensitivityAdjustmentState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("C5 1", _balance.ReceivedCommands);
            Assert.Equal(2, _balance.ReceivedCommands.Count(c => c == "C2 C"));
            adjustment.Finish();
            await run;
            Assert.Contains("ExternalUserSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task SeldevexStandardAdjustmentRunsWithoutOperatorSteps()
        {
            await ConnectAsync("SELDEVEX");
            var adjustment = (Seldevex.Adjustment.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard.StandardAdjustmentActivity");
            Assert.False(adjustment.CanChangeReferenceWeight);
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "adjusted");

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0623 2 100", _balance.ReceivedCommands);
            Assert.DoesNotContain("XP0623 C", _balance.ReceivedCommands);
            adjustment.Finish();
            await run;
            Assert.Contains("StandardAdjustmentActivity", _h.LastRecord);
        }

        private async Task<EccentricityBaseTestActivity> RunEccentricityTestAsync(string activity, decimal[] loads)
        {
            var test = (EccentricityBaseTestActivity)await _h.RunActivityAsync(activity);
            var run = test.StartAsync();
            test.ConfirmSettings();
            await WaitForAsync(() => test.State == EccentricityState.AwaitingPanEmptyConfirmation, "empty pan");
            test.ConfirmEmptyPan();
            foreach (var load in loads)
            {
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingLoad") && !test.State.ToString().Contains("Stability"), "load " + load);
                _balance.Load = load;
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingWeightTakeover"), "takeover " + load);
                test.TakeWeight();
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingUnload") || test.State == EccentricityState.ReadyToFinish, "taken " + load);
                _balance.Load = 0m;
            }

            test.Finish();
            await run;
            return test;
        }

        [Fact]
        public async Task SeldevexEccentricityTestReportsTheLargestDeviation()
        {
            await ConnectAsync("SELDEVEX");
            var test = await RunEccentricityTestAsync("PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Test.Eccentricity.ExternalEccentricityTestActivity",
                new[] { 100.0000m, 100.0001m, 99.9999m, 100.0001m, 100.0002m, 100.0000m });

            Assert.Equal(0.0002m, test.EccentricityTestResult.EccentricityDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, test.Result);
            Assert.Contains("0.0002", _h.LastRecord);
        }

        [Fact]
        public async Task WkcEccentricityTestReadsEachPositionFromTheWeightProvider()
        {
            await ConnectAsync("WKC");
            var test = await RunEccentricityTestAsync("PRIRONOR.Lars3.Balance.OemBalances.WKC.Test.Eccentricity.ExternalEccentricityTestActivity",
                new[] { 100.0000m, 100.0002m, 99.9996m, 100.0001m, 100.0003m, 100.0000m });

            Assert.Equal(0.0004m, test.EccentricityTestResult.EccentricityDeviation.Gram);
            Assert.Equal(ExecutorResult.Failed, test.Result);
        }
    }
}
