using System;
using PRIRONOR.Lars3.Shell;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using ClearCounterState = PRIRONOR.Lars3.Balance.Inspection.ClearCounterState;
using LinearityTestState = PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.FanTest;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.HeaterDiagnose;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.ReferenceResistorAdjustment;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureAdjustment;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Inspections.ClearCounter;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.Test.DoorTest;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.MoistureAnalyzer
{
    /// <summary>
    /// Connects the program to a simulated moisture analyzer of one model of the shipped
    /// MoistureAnalyzer device info over the LAN SICS connector.
    /// </summary>
    public abstract class MoistureAnalyzerFixture : IAsyncLifetime, IDisposable
    {
        protected const string Ns = "PRIRONOR.Lars3.Balance.MoistureAnalyzer.";
        private readonly string _model;
        protected ProgramHarness H;
        protected SimulatedBalance Analyzer;
        private SicsBalanceServer _server;

        protected MoistureAnalyzerFixture(string model)
        {
            _model = model;
        }

        protected virtual void Configure(SimulatedBalanceSettings settings)
        {
        }

        public async Task InitializeAsync()
        {
            // An analyzer zeroes under any load on its pan.
            var settings = new SimulatedBalanceSettings { Model = _model, ZeroRangePercent = 100m };
            Configure(settings);
            Analyzer = new SimulatedBalance(settings);
            _server = new SicsBalanceServer(Analyzer);
            _server.Start();
            H = new ProgramHarness();
            var device = H.AddDevice(settings.Model, settings.SerialNumber, "Balance");
            device.WeighingData = new DeviceConfigurationWeighing { Capacity1 = 220m, D1 = 0.0001m, UnitOfMeasure = "g" };
            H.Dsm.AddModelWeighingConfiguration(settings.Model, "", new ConfigurationWeighing
            {
                Eccentricity = new ConfigurationEccentricity { ReferenceWeight = 100m, Tolerance = 0.0003m },
                Sensitivity = new ConfigurationSensitivity { ReferenceWeight = 100m, Tolerance = 0.0005m, WeightClass = "E2" },
                Linearity = new ConfigurationLinearity { ReferenceWeight = 100m, Tolerance = 0.0005m, MaxCap = 200m }
            });
            await H.StartAsync();
            var connector = H.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            await H.Core.ConnectAsync(CancellationToken.None, connector);
            await H.WaitIdleAsync();
            // The home reads the analyzer state first; the jobs start once it is quiet.
            var home = (HomeActivity)H.Executor.CurrentActivity;
            await WaitForAsync(() => home.IsUpdated, "state read");
        }

        public async Task DisposeAsync()
        {
            await H.Core.Shutdown();
            _server.Dispose();
            H.Dispose();
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => H?.Dispose();

        protected static async Task WaitForAsync(Func<bool> condition, string what, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > end) throw new TimeoutException(what);
                await Task.Delay(20);
            }
        }

        /// <summary>The view model of the activity as the shell builds it.</summary>
        protected T ViewModel<T>(IModel activity)
        {
            return (T)new ViewModelLocator(H.Core).ResolveViewModel(activity);
        }

        protected static void Answer(ChecklistActivity checklist, ExecutorResult result)
        {
            foreach (var item in checklist.Checklist.Where(i => i.Options.Any()))
                item.Options.First(o => o.RelatedResult == result).IsChecked = true;
        }
    }

    /// <summary>
    /// The HX line (with a terminal): home, dryer unit, door, inspection, counter, adjustment and
    /// weighing test jobs.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MoistureAnalyzerTests : MoistureAnalyzerFixture
    {
        public MoistureAnalyzerTests() : base("HX204")
        {
        }

        protected override void Configure(SimulatedBalanceSettings settings)
        {
            // Its load cell reads 25 ppm high until an adjustment corrects it.
            settings.SensitivityErrorPpm = 25m;
        }

        /// <summary>The analyzer's stable reading in gram of a load on its pan.</summary>
        private decimal Weigh(decimal load)
        {
            Analyzer.Load = load;
            return decimal.Parse(SicsLine.Tokenize(Analyzer.Handle("S").Lines.Single())[2], System.Globalization.CultureInfo.InvariantCulture);
        }

        [Fact]
        public async Task HomeReadsTheAnalyzerStateWithHeaterHoursAndDoorCycles()
        {
            Assert.Equal(CoreState.Connected, H.Core.CoreState);
            var state = ((HomeActivity)H.Executor.CurrentActivity).MoistureAnalyzerBalanceState;
            Assert.Equal("HX204", state.ModelDesignation);
            Assert.True(state.HasAutomatedDoor);
            Assert.Equal(12, state.HeaterOperatingInfo.OperatingTime.Hours);
            Assert.Equal(321, state.DoorCyclesInfo.Total);
        }

        [Fact]
        public async Task FanTestRunsTheFanAtEachSpeedAndRecordsTheResult()
        {
            var fan = (FanTestActivity)await H.RunActivityAsync(Ns + "DryerUnit.FanTest.FanTestActivity");
            await fan.TurnHalfPowerFan();
            Assert.Equal(500, Analyzer.FanSpeed);
            Assert.False(Analyzer.ParameterControl);
            await fan.TurnFullPowerFan();
            Assert.Equal(1000, Analyzer.FanSpeed);
            await fan.TurnOffFan();
            Assert.Equal(0, Analyzer.FanSpeed);

            Answer(fan, ExecutorResult.Passed);
            Assert.Equal(ChecklistActivityState.ReadyToFinish, fan.State);
            await fan.Finish();
            Assert.Equal(ExecutorResult.Passed, fan.Result);
            Assert.Contains("MoistureAnalyzer:FanTestResult", H.LastRecord);
        }

        [Fact]
        public async Task HeaterDiagnoseClosesTheDoorReadsTheHeaterAndHeatsToTheSetTemperature()
        {
            var heater = (HeaterDiagnoseActivity)await H.RunActivityAsync(Ns + "DryerUnit.HeaterDiagnose.HeaterDiagnoseActivity");
            Assert.Contains("WS 0", Analyzer.ReceivedCommands);
            Assert.Equal(22.5m, heater.CurrentTemperature);
            Assert.Equal(ErrorState.NoError, heater.ErrorState);
            Assert.Throws<ArgumentException>(() => heater.HeaterTemperature = 250);
            Assert.Throws<ArgumentException>(() => heater.HeaterTemperature = 80.25m);

            heater.HeaterTemperature = 80;
            await heater.SetHeaterTemperature();
            Assert.Equal(80m, Analyzer.HeaterTarget);
            await H.Executor.CancelAsync();
            await WaitForAsync(() => Analyzer.HeaterTarget == null, "heater off");
        }

        [Fact]
        public async Task ReferenceResistorAdjustmentMeasuresTheMountedResistorInServiceMode()
        {
            // The analyzer is in service mode already, so the mode switch sends nothing.
            Analyzer.Handle("XP0600 1");
            Analyzer.ContactsTemperature = 130.5m;
            var adjustment = (ReferenceResistorAdjustmentActivity)await H.RunActivityAsync(Ns + "DryerUnit.ReferenceResistorAdjustment.ReferenceResistorAdjustmentActivity");
            // The executor runs the activated step (the mode check) after it is idle.
            await ProgramHarness.ActivatedAsync(adjustment);
            var completions = 0;
            adjustment.Completed += (sender, e) => completions++;
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == ResistorAdjustmentState.ReferenceResistorCalibrationDone, "calibration done");
            Assert.Equal(130.5m, adjustment.Reading);
            adjustment.Proceed();
            await run;
            Assert.Equal(ResistorAdjustmentState.Finished, adjustment.State);
            Assert.Contains("130", H.LastRecord);
            // A finished run raises Completed once.
            Assert.Equal(1, completions);
        }

        [Theory]
        [InlineData("DryerUnit.TemperatureTest.TemperatureTestActivity")]
        [InlineData("DryerUnit.TemperatureAdjustmentBasedOnTestResult.TemperatureAdjustmentBasedOnTestResultActivity")]
        public async Task TemperatureChecklistPassedIsRecorded(string activity)
        {
            var checklist = (ChecklistActivity)await H.RunActivityAsync(Ns + activity);
            Assert.Equal(ChecklistActivityState.Started, checklist.State);
            Answer(checklist, ExecutorResult.Passed);
            await checklist.Finish();
            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Contains("Balance:ChecklistResultPass", H.LastRecord);
        }

        [Fact]
        public async Task TemperatureAdjustmentWithTerminalFlagsAFailedAdjustment()
        {
            var adjustment = (TemperatureAdjustmentActivity)await H.RunActivityAsync(Ns + "DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivity");
            Assert.False(adjustment.IsHcOrHeModel);
            Assert.Equal(6, adjustment.ChecklistAux.Count());
            Answer(adjustment, ExecutorResult.Failed);
            Assert.True(adjustment.FailedOptionSelected);
            await adjustment.Finish();
            Assert.Equal(ExecutorResult.Failed, adjustment.Result);
        }

        [Fact]
        public async Task DoorTestMovesTheSideDoorAndClosesItOnFinish()
        {
            var door = (DoorTestActivity)await H.RunActivityAsync(Ns + "Test.DoorTest.DoorTestActivity");
            var viewModel = ViewModel<DoorTestActivityViewModel>(door);
            viewModel.OpenDoorCommand.Execute();
            await WaitForAsync(() => Analyzer.GetSetting("WS")[0] != "0", "door open");
            // The open is the activity's current task until the balance has answered it.
            await ProgramHarness.ActivatedAsync(door);
            Answer(door, ExecutorResult.Passed);
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => door.State == ChecklistActivityState.Finished, "finished");
            Assert.Equal("0", Analyzer.GetSetting("WS")[0]);
            Assert.Equal(ExecutorResult.Passed, door.Result);
            Assert.Contains("MoistureAnalyzer:DoorTestResult", H.LastRecord);
        }

        [Fact]
        public async Task InspectionListsTheAnalyzerChecks()
        {
            var inspection = (ChecklistActivity)await H.RunActivityAsync("PRIRONOR.Lars3.Balance.Checklist.Inspection.InspectionActivity");
            Assert.Equal(15, inspection.Checklist.Count());
            Assert.Contains(inspection.Checklist, i => i.TextKey == "MoistureAnalyzer:InspectHalogenRadiator");
            Answer(inspection, ExecutorResult.Passed);
            await inspection.Finish();
            Assert.Equal(ExecutorResult.Passed, inspection.Result);
        }

        [Fact]
        public async Task ClearCounterResetsHeaterHoursAndDoorCycles()
        {
            var clear = (ClearCounterActivity)await H.RunActivityAsync(Ns + "Inspections.ClearCounter.ClearCounterActivity");
            // Through its screen: the counters marked, Next clears them, Finish.
            var screen = ViewModel<ClearCounterActivityViewModel>(clear);
            Assert.Contains(screen.Counters, c => c.Name == "Heater operating hours");
            Assert.False(screen.ProceedCommand.CanExecute());
            foreach (var counter in screen.Counters)
                counter.Clear = true;
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == ClearCounterState.ReadyToFinish, "cleared");
            screen.ProceedCommand.Execute();
            await H.WaitIdleAsync();
            Assert.NotSame(clear, H.Executor.CurrentActivity);
            Assert.Contains("MoistureAnalyzer:HeaterOperatingHours", H.LastRecord);
            Assert.Contains("XM1061 0", Analyzer.ReceivedCommands);
            Assert.Contains("XM1042 0", Analyzer.ReceivedCommands);
        }

        [Fact]
        public async Task StandardAdjustmentRunsTheAnalyzerAdjustmentWithTheReferenceWeight()
        {
            Analyzer.Handle("XP0600 1");
            var adjustment = (StandardAdjustmentActivity)await H.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, "adjusted", 30);
            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            Assert.Contains("XP0603 100", Analyzer.ReceivedCommands);
        }

        [Fact]
        public async Task InternalUserSensitivityAdjustmentAdjustsWithC3()
        {
            var adjustment = (SensitivityAdjustmentActivityBase)await H.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            // Through its screen: Start, then Finish once adjusted.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivityViewModel>(adjustment);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => adjustment.State == SensitivityAdjustmentState.ReadyToFinish && screen.Result != ExecutorResult.NotAvailable, "adjusted");
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Contains(Analyzer.ReceivedCommands, c => c.StartsWith("C3"));
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => H.Executor.CurrentActivity != adjustment, "finished");
            await H.WaitIdleAsync();
            Assert.Contains("InternalUserSensitivityAdjustmentActivity", H.LastRecord);
        }

        [Fact]
        public async Task ExternalUserSensitivityAdjustmentAdjustsWithTheAnalyzerAdjustmentWeight()
        {
            var adjustment = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity)
                await H.RunActivityAsync(Ns + "Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            var viewModel = ViewModel<PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivityViewModel>(adjustment);
            // The adjustment weight of the analyzer (M19).
            Assert.Equal(200m, adjustment.Settings.ReferenceWeight.Gram);
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == SensitivityAdjustmentState.ReadyToFinish, "adjusted", 30);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await run;

            Assert.Contains("XP0603 1 200.0000", Analyzer.ReceivedCommands);
            Assert.Equal(100.0000m, Weigh(100m));
            Assert.Contains("ExternalUserSensitivityAdjustmentActivity", H.LastRecord);
        }

        [Fact]
        public async Task InternalServiceSensitivityAdjustmentAdjustsToTheCalibrationWeightInServiceMode()
        {
            Assert.Equal(100.0025m, Weigh(100m));
            Analyzer.Load = 0m;
            var adjustment = (SensitivityAdjustmentActivityBase)await H.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            // Through its screen: Start, then Finish once adjusted.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalServiceSensitivity.InternalServiceSensitivityAdjustmentActivityViewModel>(adjustment);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => adjustment.State == SensitivityAdjustmentState.ReadyToFinish && screen.Result != ExecutorResult.NotAvailable, "adjusted", 30);
            Assert.Equal(1, Analyzer.Mode);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => H.Executor.CurrentActivity != adjustment, "finished");
            await H.WaitIdleAsync();

            // The standard calibration weight of the analyzer (XP0324).
            Assert.Contains("MANSAV \"B\" 200.0000", Analyzer.ReceivedCommands);
            Assert.Equal(100.0000m, Weigh(100m));
            Assert.Contains("InternalServiceSensitivityAdjustmentActivity", H.LastRecord);
        }

        [Fact]
        public async Task LinearityDifferentialTestTaresThePreloadAndPassesWithEqualTestWeightReadings()
        {
            var test = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.Test.Linearity.Differential.LinearityDifferentialTestActivity)
                await H.RunActivityAsync(Ns + "Test.Linearity.Differential.LinearityDifferentialTestActivity");
            Assert.False(test.isHEDevice());
            await ProgramHarness.ActivatedAsync(test);
            var viewModel = ViewModel<LinearityDifferentialBaseTestActivityViewModel>(test);
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingPanEmptyConfirmation, "empty pan");
            viewModel.ProceedCommand.Execute();
            // 200 g capacity in 100 g steps: the test weight on the empty pan, then on the 100 g preload.
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingTestWeightLoad, "test weight");
            Analyzer.Load = 100m;
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingTestWeightTakeoverRequest, "takeover");
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingPreloadMove, "preload move");
            Analyzer.Load = 0m;
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingPreload, "preload");
            Analyzer.Load = 100m;
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingPreloadWeightTakeoverRequest, "preload takeover");
            viewModel.ProceedCommand.Execute();
            // The analyzer zeroes under the preload.
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingTestWeightLoad, "test weight on the preload");
            Analyzer.Load = 200m;
            await WaitForAsync(() => test.State == LinearityTestState.AwaitingTestWeightTakeoverRequest, "takeover on the preload");
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == LinearityTestState.ReadyToFinish, "tested");

            Assert.Equal(ExecutorResult.Passed, test.Result);
            Assert.Equal(0m, test.LinTestResult.LinearityDeviation.Gram);
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == LinearityTestState.Finished, "finished");
            Assert.Contains("LinearityDifferentialTestActivity", H.LastRecord);
        }
    }

    /// <summary>
    /// The HC line (no terminal, here without an automated door).
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MoistureAnalyzerHcTests : MoistureAnalyzerFixture
    {
        public MoistureAnalyzerHcTests() : base("HC103")
        {
        }

        protected override void Configure(SimulatedBalanceSettings settings)
        {
            settings.FactorySettings.Remove("WS");
        }

        [Fact]
        public async Task HeaterDiagnoseAsksToCloseTheCoverThenHeatsTenDegreesAboveTheMinimum()
        {
            var heater = (HeaterDiagnoseActivity)await H.RunActivityAsync(Ns + "DryerUnit.HeaterDiagnose.HeaterDiagnoseActivity");
            Assert.Equal(ErrorState.NoErrorWithInstruction, heater.ErrorState);
            heater.Proceed();
            await WaitForAsync(() => Analyzer.HeaterTarget == 45m, "heating");
            // The SICS line runs one command at a time: once this answers, Proceed has its reply too.
            await H.Resolve<PRIRONOR.Lars3.Balance.IBalance>().GetSerialNumberAsync(CancellationToken.None);
            Assert.Equal(ClosedManualDoorDetection.Started, heater.ManualDoorMonitoring);
        }

        [Fact]
        public async Task TemperatureTestShowsTheStepsWithoutTerminal()
        {
            var test = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.TemperatureTest.TemperatureTestActivity)
                await H.RunActivityAsync(Ns + "DryerUnit.TemperatureTest.TemperatureTestActivity");
            Assert.True(test.IsHcOrHeModel);
        }
    }

    /// <summary>
    /// The HE line: its own home, temperature, serial number, clear-counter and weighing tests.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MoistureAnalyzerHeTests : MoistureAnalyzerFixture
    {
        private const string He = Ns + "HE.";

        public MoistureAnalyzerHeTests() : base("HE73")
        {
        }

        [Fact]
        public async Task HomeIsTheHeHome()
        {
            var home = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.HomeActivity.HomeActivity)H.Executor.CurrentActivity;
            Assert.IsType<PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.HEBalanceState>(home.MoistureAnalyzerBalanceState);
        }

        [Theory]
        [InlineData("DryerUnit.TemperatureTest.TemperatureTestActivity")]
        [InlineData("DryerUnit.TemperatureAdjustment.TemperatureAdjustmentActivity")]
        public async Task TemperatureStepsAreTheInstrumentSteps(string activity)
        {
            var checklist = (ChecklistActivity)await H.RunActivityAsync(He + activity);
            var steps = (System.Collections.Generic.IEnumerable<IChecklistItem>)checklist.GetType().GetProperty("ChecklistAux").GetValue(checklist);
            Assert.Equal(5, steps.Count());
            Assert.Contains(steps, i => i.TextKey == "MoistureAnalyzer:FollowInstructionOnInstrument");
            Answer(checklist, ExecutorResult.Passed);
            await checklist.Finish();
            Assert.Equal(ExecutorResult.Passed, checklist.Result);
        }

        [Fact]
        public async Task ClearCounterResetsTheTemperatureCalibration()
        {
            var clear = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.ClearCounter.ClearCounterActivity)
                await H.RunActivityAsync(He + "Inspections.ClearCounter.ClearCounterActivity");
            // Through its screen: both counters marked, Next clears them, Finish.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.ClearCounter.ClearCounterActivityViewModel>(clear);
            foreach (var counter in screen.Counters)
                counter.Clear = true;
            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == ClearCounterState.ReadyToFinish, "cleared");
            Assert.Equal(new[] { 0, 1, 2 }, Analyzer.ResetTemperatureCalibrationPoints);
            Assert.Contains("XA0002", Analyzer.ReceivedCommands);
            screen.ProceedCommand.Execute();
            await H.WaitIdleAsync();
            Assert.NotSame(clear, H.Executor.CurrentActivity);
            Assert.Contains("MoistureAnalyzer:TemperatureCalibrationData", H.LastRecord);
        }

        /// <summary>
        /// The serial number screen reads the analyzer's number and writes the edited one from its
        /// Proceed, then restarts the analyzer.
        /// </summary>
        [Fact]
        public async Task SerialNumberReadsTheAnalyzerSerialNumberAndWritesTheEditedOneFromItsProceed()
        {
            var serial = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.SerialNumber.SerialNumberActivity)
                await H.RunActivityAsync(He + "Inspections.SerialNumber.SerialNumberActivity");
            var viewModel = ViewModel<PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Inspections.SerialNumber.SerialNumberActivityViewModel>(serial);
            Assert.Equal(Analyzer.Settings.SerialNumber, viewModel.CurrentMainSerialNumber);
            viewModel.MainSerialNumber = "HE987654";

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => serial.Result != ExecutorResult.NotAvailable, "written");

            Assert.Equal(ExecutorResult.Passed, serial.Result);
            Assert.Equal("HE987654", Analyzer.Settings.SerialNumber);
            Assert.Contains("XP0400", Analyzer.ReceivedCommands);
        }

        [Fact]
        public async Task EccentricityTestPassesWhenTheCornersStayWithinTolerance()
        {
            var test = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Eccentricity.ExternalEccentricityTestActivity)
                await H.RunActivityAsync(He + "Test.Eccentricity.ExternalEccentricityTestActivity");
            var viewModel = ViewModel<PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Eccentricity.ExternalEccentricityTestActivityViewModel>(test);
            await ProgramHarness.ActivatedAsync(test);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.EccentricityState.AwaitingPanEmptyConfirmation, "empty pan");
            viewModel.ProceedCommand.Execute();
            // Centre, left front, left rear, right rear, right front, centre.
            foreach (var load in new[] { 100.0000m, 100.0001m, 99.9999m, 100.0002m, 100.0000m, 100.0000m })
            {
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingLoad") && !test.State.ToString().Contains("Stability"), "load " + load);
                Analyzer.Load = load;
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingWeightTakeover"), "takeover " + load);
                viewModel.ProceedCommand.Execute();
                await WaitForAsync(() => test.State.ToString().StartsWith("AwaitingUnload") || test.State == PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.EccentricityState.ReadyToFinish, "taken " + load);
                Analyzer.Load = 0m;
            }

            Assert.Equal(0.0002m, test.EccentricityTestResult.EccentricityDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, test.Result);
            viewModel.ProceedCommand.Execute(); // Finish
            await WaitForAsync(() => !ReferenceEquals(H.Executor.CurrentActivity, test), "completed");
            await H.WaitIdleAsync();
            Assert.Contains("ExternalEccentricityTestActivity", H.LastRecord);
        }

        [Fact]
        public async Task LinearityAbsoluteTestFailsWhenTheSecondStepDeviatesBeyondTolerance()
        {
            var test = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Linearity.Absolute.LinearityAbsoluteTestActivity)
                await H.RunActivityAsync(He + "Test.Linearity.Absolute.LinearityAbsoluteTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings();
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingPanEmptyConfirmation, "empty pan");
            test.ConfirmPanEmpty();
            // 200 g capacity in 100 g steps: the zero step, then 100 g and 200 g stacked.
            foreach (var load in new[] { 100.0000m, 200.0016m })
            {
                await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightLoad, "load " + load);
                Analyzer.Load = load;
                await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightTakeoverRequest, "takeover " + load);
                test.TakeWeight();
                await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightLoad || test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.ReadyToFinish, "taken " + load);
            }

            // Step differences 100.0000 g and 100.0016 g around their mean leave 0.8 mg at 100 g.
            Assert.Equal(PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.ReadyToFinish, test.State);
            Assert.Equal(0.0008m, test.LinTestResult.LinearityDeviation.Gram);
            Assert.Equal(ExecutorResult.Failed, test.Result);
            test.Finish();
            await run;
            Assert.Contains("LinearityAbsoluteTestActivity", H.LastRecord);
            Assert.Contains("0.0008", H.LastRecord);
        }

        [Fact]
        public async Task LinearityAbsoluteUndoTakesBackTheLastStepToWeighItAgain()
        {
            var test = (PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE.Test.Linearity.Absolute.LinearityAbsoluteTestActivity)
                await H.RunActivityAsync(He + "Test.Linearity.Absolute.LinearityAbsoluteTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings();
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingPanEmptyConfirmation, "empty pan");
            test.ConfirmPanEmpty();
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightLoad, "zero step");
            Analyzer.Load = 100.0030m;
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightTakeoverRequest, "takeover");
            test.TakeWeight();
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightLoad, "taken");
            Assert.Equal(200m, test.TestWeightStepLoad.Gram);

            // The 100 g step is cleared and, its weight still on the pan, offered for takeover again.
            test.Undo();
            await WaitForAsync(() => test.State == PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.LinearityTestState.AwaitingTestWeightTakeoverRequest, "undone");
            Assert.Equal(100m, test.TestWeightStepLoad.Gram);
            Assert.Null(test.LinTestResult.TestMeasurements[1].TestWeight);
            await H.Executor.CancelAsync();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
        }
    }
}
