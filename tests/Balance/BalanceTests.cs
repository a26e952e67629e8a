using System;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Eccentricity;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Balance.Home;
using PRIRONOR.Lars3.Balance.Inspection;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The balance jobs (parts 003 and 018) through the program: the core connects over the LAN SICS
    /// connector to a simulated XPR205 balance, then each activity runs through the executor.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class BalanceTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            Serve(new SimulatedBalanceSettings { Modular = true, SensitivityErrorPpm = 25m });
            _h = new ProgramHarness();
            AddBalance(Specifications());
            await _h.StartAsync();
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

        [Fact]
        public async Task EccentricityTestWeighsTheFivePositionsAndReportsTheLargestDeviation()
        {
            await ConnectAsync();
            var test = (EccentricityBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.EccentricityBaseTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings();
            await WaitForAsync(() => test.State == EccentricityState.AwaitingPanEmptyConfirmation, "empty pan");
            test.ConfirmEmptyPan();
            // Centre, left front, left rear, right rear, right front, centre.
            foreach (var load in new[] { 100.0000m, 100.0002m, 99.9996m, 100.0001m, 100.0003m, 100.0000m })
            {
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingLoad") && !test.State.ToString().Contains("Stability"), "load " + load);
                _balance.Load = load;
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingWeightTakeover"), "takeover " + load);
                test.TakeWeight();
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingUnload") || test.State == EccentricityState.ReadyToFinish, "taken " + load);
                _balance.Load = 0m;
            }

            Assert.Equal(0.0004m, test.EccentricityTestResult.EccentricityDeviation.Gram);
            Assert.Equal(ExecutorResult.Failed, test.Result);
            test.Finish();
            await run;
            Assert.Contains("0.0004", _h.LastRecord);
        }

        [Fact]
        public async Task EccentricityAdjustmentWeighsTheFivePositionsThroughItsScreen()
        {
            await ConnectAsync();
            var activity = (EccentricityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Eccentricity.EccentricityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next on the empty pan and at each position, Finish.
            var screen = ViewModel<EccentricityBaseActivityViewModel>(activity);
            void Proceed() { Assert.True(screen.ProceedCommand.CanExecute(), activity.State.ToString()); screen.ProceedCommand.Execute(); }
            Proceed();
            await WaitForAsync(() => activity.State == EccentricityState.AwaitingPanEmptyConfirmation, "empty pan");
            Proceed();
            // Centre, left, rear, right, front, centre.
            foreach (var load in new[] { 100.0000m, 100.0002m, 99.9999m, 100.0001m, 99.9998m, 100.0000m })
            {
                await WaitForAsync(() => activity.State.ToString().StartsWith("AwaitingLoad") && !activity.State.ToString().Contains("Stability"), "load " + load);
                _balance.Load = load;
                await WaitForAsync(() => activity.State.ToString().StartsWith("AwaitingWeightTakeover"), "takeover " + load);
                Proceed();
                await WaitForAsync(() => activity.State.ToString().StartsWith("AwaitingUnload") || activity.State == EccentricityState.ReadyToFinish, "taken " + load);
                _balance.Load = 0m;
            }

            Assert.Equal(0.0002m, activity.EccentricityResult.EccentricityDeviationAbs.Gram);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Proceed();
            await CompletedAsync(activity);
            Assert.Contains("PRIRONOR.Lars3.Balance.Adjustment.Eccentricity.EccentricityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task EccentricityAdjustmentCancelledWhileTheModeSwitchesCompletesOnce()
        {
            await ConnectAsync();
            var activity = (EccentricityAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Eccentricity.EccentricityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            Task cancel = null;
            // The operator cancels the job while the balance switches its mode.
            activity.PropertyChanged += (s, e) => { if (cancel == null && activity.State == EccentricityState.AwaitingApprovedModeSwitch) cancel = _h.Executor.CancelAsync(); };
            ViewModel<EccentricityBaseActivityViewModel>(activity).ProceedCommand.Execute();
            await WaitForAsync(() => cancel != null, "switching");
            await cancel;
            await _h.WaitIdleAsync();

            Assert.Equal(1, completed);
        }

        [Fact]
        public async Task InternalRepeatabilityTestLoadsTheBuiltInWeightThreeTimes()
        {
            await ConnectAsync();
            var test = (InternalRepeatabilityBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal.InternalRepeatabilityBaseTestActivity");
            // Its activation reads the built-in weights after the executor is idle.
            await ProgramHarness.ActivatedAsync(test);
            // Through its screen: Start (which confirms the settings), Next on the empty pan, Finish.
            var screen = ViewModel<InternalRepeatabilityBaseTestActivityViewModel>(test);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "empty pan");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.ReadyToFinish, "series", 60);

            Assert.Equal(3, test.RepeatTestResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0m, test.RepeatTestResult.StandardDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0328 ") && c != "XP0328 0");
            // Repeat, then one Start runs the series again.
            Assert.True(screen.RepeatCommand.CanExecute());
            screen.RepeatCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingSettingsConfirmation, "repeat");
            await ProgramHarness.ActivatedAsync(test);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "empty pan again");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.ReadyToFinish, "series again", 60);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            screen.ProceedCommand.Execute();
            await CompletedAsync(test);
            Assert.Contains("InternalRepeatabilityBaseTestActivity", _h.LastRecord);
        }

        /// <summary>
        /// The series test whose built-in weight overloads the balance on the first load ends as
        /// failed with the overload, and does not wait for ever in the loaded step.
        /// </summary>
        [Fact]
        public async Task InternalRepeatabilitySeriesTestEndsFailedWhenTheBuiltInWeightOverloadsTheBalance()
        {
            await ConnectAsync();
            var test = (InternalRepeatabilitySeriesBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal.InternalRepeatabilitySeriesBaseTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var screen = ViewModel<InternalRepeatabilitySeriesBaseTestActivityViewModel>(test);
            _balance.Settings.BuiltInWeightMass = 150m;
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "empty pan");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.ReadyToFinish, "overload", 30);

            Assert.Equal(ErrorState.InternalWeightOverload, test.ErrorState);
            Assert.Equal(ExecutorResult.Failed, screen.Result);
        }

        [Fact]
        public async Task StandardAdjustmentInServiceModeCorrectsTheSensitivityToTheReferenceWeight()
        {
            await ConnectAsync();
            _balance.Load = 100m;
            Assert.Equal(100.0025m, (await StableWeightAsync()).Reading.Gram);
            _balance.Load = 0m;

            var adjustment = (StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            // Through its screen: Start, then Finish once adjusted.
            var screen = ViewModel<StandardAdjustmentActivityViewModel>(adjustment);
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Equal(1, _balance.Mode);
            Assert.Contains("XP0603 100", _balance.ReceivedCommands);
            _balance.Load = 100m;
            Assert.Equal(100m, (await StableWeightAsync()).Reading.Gram);
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await CompletedAsync(adjustment);
            Assert.Contains("StandardAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task HomeActivityReadsTheBalanceStateAndRecordsTheConnect()
        {
            await ConnectAsync();
            var home = Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => home.IsUpdated, "updated");

            Assert.Equal(BalanceMode.NormalMode, home.BalanceState.BalanceMode);
            Assert.Equal("XPR205", home.BalanceState.ModelDesignation);
            Assert.True(home.BalanceState.ModelDesignationIsOk);
            Assert.True(home.BalanceState.SerialNumberIsOk);
            Assert.Contains(_balance.Settings.SerialNumber + " (Status Pass)", _h.LastRecord);
        }

        [Fact]
        public async Task ClearCounterActivityResetsTheMarkedCounterInTheBalance()
        {
            await ConnectAsync();
            var activity = (ClearCounterActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Inspection.ClearCounterActivity");
            var keyPresses = activity.Counters.Single(c => c.Value == "1234");
            keyPresses.Clear = true;

            await activity.Download();

            Assert.Equal(ClearCounterState.ReadyToFinish, activity.State);
            Assert.Equal("0", activity.Counters.Single(c => c.Name == keyPresses.Name).Value);
            Assert.Contains("ClearCounterActivity", _h.LastRecord);
        }
    }

    /// <summary>
    /// The eccentricity adjustment of the balance base classes as the Tigris balances run it
    /// (an XP205/A): it switches the balance to its weighing mode before the run.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class BalanceEccentricityAdjustmentTests : SicsBalanceTestBase
    {
        public override Task InitializeAsync() =>
            StartConnectedAsync(new SimulatedBalanceSettings { Model = "XP205/A", Modular = true }, Specifications());

        [Fact]
        public async Task EccentricityAdjustmentCancelledWhileTheModeSwitchesCompletesOnce()
        {
            var activity = (EccentricityBaseActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity.EccentricityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            Task cancel = null;
            // The operator cancels the job while the balance switches its mode.
            activity.PropertyChanged += (s, e) => { if (cancel == null && activity.State == EccentricityState.SwitchModeWait) cancel = _h.Executor.CancelAsync(); };
            ViewModel<EccentricityBaseActivityViewModel>(activity).ProceedCommand.Execute();
            await WaitForAsync(() => cancel != null, "switching");
            await cancel;
            await _h.WaitIdleAsync();

            Assert.Equal(1, completed);
        }
    }
}
