using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.BaseClasses;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.DSM.Arm.V1;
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
    [Collection(SicsBalanceCollection.Name)]
    public class OemBalancesTests : SicsBalanceTestBase
    {
        public override Task InitializeAsync() => (_h = new ProgramHarness()).StartAsync();

        /// <summary>A balance of the model known to the DSM with its test specifications.</summary>
        private async Task ConnectAsync(string model, Action<SimulatedBalanceSettings> setUp = null)
        {
            var settings = new SimulatedBalanceSettings { Model = model, SerialNumber = "B0200" + model, SensitivityErrorPpm = 25m };
            setUp?.Invoke(settings);
            Serve(settings);
            var specifications = Specifications();
            specifications.Linearity = new ConfigurationLinearity { ReferenceWeight = 100m, Tolerance = 0.0005m, MaxCap = 200m };
            AddBalance(specifications);
            await ConnectAsync();
            Assert.True(_h.Core.CoreState == CoreState.Connected, _h.Core.CoreState + " " + string.Join(" | ", _h.Errors.Select(e => e.ToString())));
        }

        [Fact]
        public async Task PfkStandardAdjustmentWaitsForTheOperatorAtTheWeightStep()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard.StandardAdjustmentActivity");
            // Proceed as the view offers it: start, continue the waiting step, finish.
            var viewModel = new Pfk.Standard.StandardAdjustmentActivityViewModel(adjustment, _h.Program.EventNotifier);
            viewModel.ProceedCommand.Execute();
            // The balance waits at the step that asks for the weight.
            await WaitForAsync(() => adjustment.IsWaitingToContinue && adjustment.State == StandardAdjustmentState.WaitingForStandardWeight, "step");
            Assert.True(viewModel.CanProceed());

            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "adjusted");

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0620 1", _balance.ReceivedCommands);
            Assert.Contains("XP0623 2 100", _balance.ReceivedCommands);
            Assert.Contains("XP0623 C", _balance.ReceivedCommands);
            viewModel.ProceedCommand.Execute();
            Assert.Equal(StandardAdjustmentState.Finished, adjustment.State);
            // The run writes the record after the finish.
            await WaitForAsync(() =>
            {
                try { return _h.LastRecord.Contains("StandardAdjustmentActivity"); }
                catch (Exception) { return false; }
            }, "record");
        }

        [Fact]
        public async Task PfkLinearityAdjustmentContinuesAtEachWeightChange()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Linearity.LinearityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Linearity.LinearityAdjustmentActivity");
            var viewModel = ViewModel<Pfk.Linearity.LinearityAdjustmentActivityViewModel>(adjustment);
            // Its activation reads the built-in weights after the executor is idle.
            await ProgramHarness.ActivatedAsync(adjustment);
            // The screen opens on the first of the methods it offers.
            Assert.Equal(adjustment.AvailableMethods[0], viewModel.SelectedMethod);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            var continues = 0;
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue && viewModel.ProceedCommand.CanExecute() && continues < 10) { continues++; viewModel.ProceedCommand.Execute(); }
                return adjustment.State == LinearityState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Equal(4, _balance.ReceivedCommands.Count(c => c == "XP0632 C"));
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0632 3 100"));
            Assert.Equal(50m, Math.Round(adjustment.TestWeight.Gram, 2));
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(adjustment);
            Assert.Contains("LinearityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PfkExternalServiceSensitivityAdjustmentContinuesAtLoadAndUnload()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity");
            var viewModel = ViewModel<Pfk.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivityViewModel>(adjustment);
            await ProgramHarness.ActivatedAsync(adjustment);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue && viewModel.ProceedCommand.CanExecute()) viewModel.ProceedCommand.Execute();
                return adjustment.State == SensitivityAdjustmentState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0620 1", _balance.ReceivedCommands);
            Assert.Contains("XP0624 100", _balance.ReceivedCommands);
            Assert.Equal(2, _balance.ReceivedCommands.Count(c => c == "XP0624 C"));
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(adjustment);
            Assert.Contains("ExternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PfkExternalUserSensitivityAdjustmentAsksForTheWeightAndTheEmptyPan()
        {
            await ConnectAsync("PFK");
            var adjustment = (Pfk.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity");
            var viewModel = ViewModel<Pfk.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivityViewModel>(adjustment);
            await ProgramHarness.ActivatedAsync(adjustment);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => adjustment.IsWaitingToContinue && adjustment.State == SensitivityAdjustmentState.WaitingForStandardWeight, "weight step");
            await WaitForAsync(() =>
            {
                if (adjustment.IsWaitingToContinue && viewModel.ProceedCommand.CanExecute()) viewModel.ProceedCommand.Execute();
                return adjustment.State == SensitivityAdjustmentState.ReadyToFinish;
            }, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("C5 1", _balance.ReceivedCommands);
            Assert.Equal(2, _balance.ReceivedCommands.Count(c => c == "C2 C"));
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(adjustment);
            Assert.Contains("ExternalUserSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task SeldevexStandardAdjustmentRunsWithoutOperatorSteps()
        {
            await ConnectAsync("SELDEVEX");
            var adjustment = (Seldevex.Adjustment.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.SELDEVEX.Adjustment.Standard.StandardAdjustmentActivity");
            Assert.False(adjustment.CanChangeReferenceWeight);
            await ProgramHarness.ActivatedAsync(adjustment);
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
            var viewModel = ViewModel<EccentricityBaseActivityViewModel>(test);
            await ProgramHarness.ActivatedAsync(test);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => test.State == EccentricityState.AwaitingPanEmptyConfirmation, "empty pan");
            viewModel.ProceedCommand.Execute();
            foreach (var load in loads)
            {
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingLoad") && !test.State.ToString().Contains("Stability"), "load " + load);
                _balance.Load = load;
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingWeightTakeover"), "takeover " + load);
                viewModel.ProceedCommand.Execute();
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingUnload") || test.State == EccentricityState.ReadyToFinish, "taken " + load);
                _balance.Load = 0m;
            }

            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(test);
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

        [Fact]
        public async Task DravoliaHomeActivityHidesTheFirmwareUpdateForItsLoadCells()
        {
            // XP0393: the material number of the load cell.
            await ConnectAsync("DRAVOLIA", settings => settings.FactorySettings["XP0393"] = new[] { "30301234" });
            var home = Assert.IsType<PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.HomeActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => home.IsUpdated, "updated");

            Assert.Equal("B0200DRAVOLIA", home.BalanceState.SerialNumber);
            Assert.True(home.BalanceState.SerialNumberIsOk);
            Assert.Equal(new[] { PRIRONOR.Lars3.Properties.Text.FirmwareUpdateTitle }, _h.Core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList());
            Assert.IsType<PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.SerialComBalance>(_h.Resolve<IBalance>());
        }

        [Fact]
        public async Task DravoliaExternalSensitivityTestWeighsTheTestWeight()
        {
            await ConnectAsync("DRAVOLIA");
            var test = (PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.Test.Sensitivity.External.ExternalSensitivityTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA.Test.Sensitivity.External.ExternalSensitivityTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings(true);
            await WaitForAsync(() =>
            {
                if (test.State == SensitivityState.AwaitingLoad) _balance.Load = 100m;
                if (test.State == SensitivityState.AwaitingEmptyTakeoverRequest || test.State == SensitivityState.AwaitingWeightTakeoverRequest)
                {
                    try { test.TakeWeight(); } catch (InvalidOperationException) { }
                }
                return test.State == SensitivityState.ReadyToFinish;
            }, "tested", 30);

            // 100 g is read with the sensitivity error of +25 ppm: 0.0025 g off, over the tolerance.
            Assert.Equal(0.0025m, test.SensitivityTestResult.Deviation.Gram);
            Assert.Equal(TestResult.Failed, test.TestResult);
            test.Finish();
            await run;
            Assert.Equal(ExecutorResult.Failed, test.Result);
            Assert.Contains("ExternalSensitivityTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task TypeDataActivityReadsTheTdnrOfTheBalance()
        {
            await ConnectAsync("WKC");
            var activity = (PRIRONOR.Lars3.Balance.OemBalances.TypeData.TypeDataActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.TypeData.TypeDataActivity");
            await WaitForAsync(() => activity.MainTdnr != null, "tdnr");

            Assert.Equal("1.2.3.4.5", activity.MainTdnr.ToString());
        }

        [Fact]
        public async Task BalanceDisplayShowsTheWeightOfTheBalance()
        {
            await ConnectAsync("SPC");
            _balance.Load = 12.5m;
            await _h.Core.StartToolAsync("PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay");
            var display = _h.Core.RunningTools.OfType<PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay>().Single();
            await WaitForAsync(() => display.State == PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplayState.Idle && display.CurrentWeight != null, "weight");

            Assert.Equal(ToolState.Started, display.ToolState);
            Assert.Contains("SI", _balance.ReceivedCommands);
            _h.Core.StopTool("PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay");
            Assert.Equal(ToolState.Stopped, display.ToolState);
        }

        [Fact]
        public async Task BalanceDisplayFollowsTheLoadAndShowsTheNetWeightAfterTare()
        {
            await ConnectAsync("SPC");
            _balance.Load = 12.5m;
            await _h.Core.StartToolAsync("PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay");
            var display = _h.Core.RunningTools.OfType<PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay>().Single();
            await WaitForAsync(() => Near(display, 12.5m), "first weight");

            // The display reads on after its first weight: a new load shows, and a tare gives the net weight.
            _balance.Load = 20m;
            await WaitForAsync(() => Near(display, 20m), "new load");
            await display.TareAsync();
            await WaitForAsync(() => Near(display, 0m), "net weight after tare");

            Assert.Contains("T", _balance.ReceivedCommands);
            _h.Core.StopTool("PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay");

            // The balance reads 25 ppm high.
            bool Near(PRIRONOR.Lars3.Balance.OemBalances.BalanceDisplay.BalanceDisplay d, decimal gram) => d.CurrentWeight != null && Math.Abs(d.CurrentWeight.Reading.Gram - gram) < 0.01m;
        }

        [Fact]
        public async Task SpcLoadDataWorkflowShowsItsDashboardAndLoadsTheTypeDataOnly()
        {
            await ConnectAsync("SPC");
            var workflow = (PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration.LoadDataExecutable)await _h.RunExecutableAsync("PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration.LoadDataExecutable");

            var dashboard = Assert.IsType<PRIRONOR.Lars3.Balance.OemBalances.SPC.Configuration.LoadDataActivity>(workflow.DashBoard);
            Assert.True(dashboard.SkipLoadCellData);
            Assert.Equal(PRIRONOR.Lars3.Balance.Workflow.Configuration.LoadDataState.LoadTypeData, dashboard.State);
            Assert.Null(workflow.LoadCellDataItem);
            Assert.True(workflow.CanStartItem(workflow.LoadTypeDataItem));
            Assert.False(workflow.CanFinish);
        }

        [Fact]
        public async Task PfkStandardAdjustmentFailsWhenTheBalanceRejectsTheWeight()
        {
            // A balance of 50 g capacity rejects the reference weight of 100 g ("XP0623 L").
            await ConnectAsync("PFK", settings => settings.Capacity = 50m);
            var adjustment = (Pfk.Standard.StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.PFK.Adjustment.Standard.StandardAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "ended");

            Assert.Equal(ExecutorResult.Failed, adjustment.Result);
            Assert.False(adjustment.IsWaitingToContinue);
            Assert.DoesNotContain("XP0623 C", _balance.ReceivedCommands);
            adjustment.Finish();
            await run;
        }
    }
}
