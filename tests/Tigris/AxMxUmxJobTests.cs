using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test.Differential;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.ABA.External;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment.ExternalSensitivity;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;
using AxMxUmx = PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx;
using AxWindowMC = PRIRONOR.Lars3.Balance.TigrisBalances.AxWindowMC;
using PRIRONOR.Lars3.Shell;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The AX/MX/UMX and window mass comparator jobs (part 008) run to their result through the
    /// program on a simulated modular balance: the executor starts each activity, the test answers
    /// its prompts as the operator would and checks what the job computes.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class AxMxUmxJobTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        /// <summary>The view model of the activity, as the shell builds it.</summary>
        private SensitivityAdjustmentActivityViewModelBase ViewModelOf(SensitivityAdjustmentActivityBase activity)
        {
            return (SensitivityAdjustmentActivityViewModelBase)new ViewModelLocator(_h.Core).ResolveViewModel(activity);
        }

        /// <summary>Finishes the completed adjustment through its view model (Proceed).</summary>
        private static void FinishThroughViewModel(SensitivityAdjustmentActivityViewModelBase viewModel)
        {
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.Finish, viewModel.ProceedLabel);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
        }

        [Theory]
        [InlineData("AxMxUmx", "AX205", "AxMxUmx.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity", 18)]
        [InlineData("AxWindowMC", "AX106", "AxWindowMC.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity", -35)]
        public async Task ExternalServiceAdjustmentRunsInTheSicsModeAndFinishesWithItsRecord(string family, string model, string job, int errorPpm)
        {
            await ConnectAsync(family, model, s => s.SensitivityErrorPpm = errorPpm);
            var activity = (ExternalSensitivityAdjustmentActivityBase)await _h.RunActivityAsync(T + job);
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            var viewModel = ViewModelOf(activity);
            await ProgramHarness.ActivatedAsync(activity);
            // The screen's Start confirms the settings and runs the adjustment.
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.Start, viewModel.ProceedLabel);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.Completed, "adjusted", 30);

            // The AX balances take service adjustments in their SICS mode (XP0600 0).
            Assert.Contains("XP0600 0", _balance.ReceivedCommands);
            Assert.Equal(0, _balance.Mode);
            Assert.Contains("M12", _balance.ReceivedCommands);
            Assert.Equal(100m, _h.Resolve<AxMxUmx.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustment>().ReferenceWeight.Gram);
            // The balance adjusts itself to its weight (M19); the program gives no result of its own.
            Assert.Equal(ExecutorResult.NotAvailable, activity.Result);
            FinishThroughViewModel(viewModel);
            await ProgramHarness.ActivatedAsync(activity); // the run the screen started
            Assert.Equal(SensitivityAdjustmentState.Finished, activity.State);
            Assert.Equal(1, completed);
            Assert.Contains(T + job, _h.LastRecord);
            Assert.Equal(200.0000m, await WeighAsync(200m));
        }

        [Fact]
        public async Task ExternalUserAdjustmentCorrectsTheSensitivityWithTheExternalWeightAndFinishesWithItsRecord()
        {
            await ConnectAsync("AxMxUmx", "AX205", s => s.SensitivityErrorPpm = 25m);
            var activity = (ExternalSensitivityAdjustmentActivityBase)await _h.RunActivityAsync(T + "AxMxUmx.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity");
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            var viewModel = ViewModelOf(activity);
            await ProgramHarness.ActivatedAsync(activity);
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.Completed, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            FinishThroughViewModel(viewModel);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(1, completed);
            Assert.Contains("ExternalUserSensitivityAdjustmentActivity", _h.LastRecord);
            Assert.Equal(100.0000m, await WeighAsync(100m));
        }

        [Fact]
        public async Task WindowExternalUserAdjustmentAwaitsConfirmationThenFinishesWithItsRecord()
        {
            await ConnectAsync("AxWindowMC", "AX106", s => s.SensitivityErrorPpm = 25m);
            var activity = (ExternalSensitivityAdjustmentActivityBase)await _h.RunActivityAsync(T + "AxWindowMC.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity");
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            var viewModel = ViewModelOf(activity);
            await ProgramHarness.ActivatedAsync(activity);
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.WaitConfirmation, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            FinishThroughViewModel(viewModel);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(1, completed);
            Assert.Equal(SensitivityAdjustmentState.Finished, activity.State);
            Assert.Contains(T + "AxWindowMC.Adjustment.Sensitivity.ExternalUser.ExternalUserSensitivityAdjustmentActivity", _h.LastRecord);
            Assert.Equal(100.0000m, await WeighAsync(100m));
        }

        [Fact]
        public async Task InternalServiceAdjustmentCorrectsTheSensitivityWithTheBuiltInWeights()
        {
            // The AX balance takes the service adjustment in its SICS mode, the only one the job sets.
            await ConnectAsync("AxMxUmx", "AX205", s => { s.SensitivityErrorPpm = 25m; s.ServiceCommandsInSicsMode = true; });
            var activity = (AxMxUmx.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "AxMxUmx.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity");
            var completed = 0;
            activity.Completed += (s, e) => completed++;
            var viewModel = ViewModelOf(activity);
            await ProgramHarness.ActivatedAsync(activity);
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.Completed, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(2, activity.NumberOfInternalWeights);
            Assert.Equal(0, _balance.Mode);
            // 25 ppm of the built-in 200 g: 0.0025 %.
            Assert.Equal(0.002500m.ToString(CultureInfo.CurrentCulture) + " %", activity.ResultString);
            FinishThroughViewModel(viewModel);
            await ProgramHarness.ActivatedAsync(activity);
            Assert.Equal(1, completed);
            Assert.Contains(activity.ResultString, _h.LastRecord);
            Assert.Equal(100.0000m, await WeighAsync(100m));
        }

        [Fact]
        public async Task LoadMinWeighWritesTheMethodAndItsRangesIntoTheBalance()
        {
            await ConnectAsync("AxMxUmx", "AX205", s =>
            {
                s.FactorySettings["XP0351"] = new[] { "2s, 0.10%" };
                s.FactorySettings["XP0350"] = new[] { "31", "12", "2027" };
                s.FactorySettings["I17"] = new[] { "31", "12", "2027" };
                s.FactoryTables.Add(new IndexedSetting("XP0349", 1, new[] { "0", "0.0", "0.0" }, new[] { "1", "0.0", "0.0" }, new[] { "2", "0.0", "0.0" }));
                s.FactoryTables.Add(new IndexedSetting("XP0353", 1, new[] { "0", "0" }, new[] { "1", "2" }, new[] { "2", "1" }));
            });
            var activity = (AxMxUmx.LoadMinWeigh.LoadMinWeighActivity)await _h.RunActivityAsync(T + "AxMxUmx.LoadMinWeigh.LoadMinWeighActivity");
            var viewModel = ViewModel<AxMxUmx.LoadMinWeigh.LoadMinWeighActivityViewModel>(activity);
            // The executor activates it once shown: the balance is set to its SICS mode and the method is read.
            await ProgramHarness.ActivatedAsync(activity);

            // The balance holds one method, picked in the list.
            var method = Assert.Single(viewModel.MinWeighDataList);
            Assert.True(method.IsSelected);
            Assert.Same(method, activity.LoadMinWeighDataSettings.SelectedMinWeighData);
            async Task ProceedTo(AxMxUmx.LoadMinWeigh.LoadMinWeighState next)
            {
                Assert.True(viewModel.ProceedCommand.CanExecute());
                viewModel.ProceedCommand.Execute();
                await WaitForAsync(() => activity.State == next, next.ToString());
            }
            await ProceedTo(AxMxUmx.LoadMinWeigh.LoadMinWeighState.EnterWeighingSettings);
            // The weighing settings of the method are written, then its values are entered.
            await ProceedTo(AxMxUmx.LoadMinWeigh.LoadMinWeighState.EnterMinWeighValues);
            viewModel.MethodNameCercaTrova.Value = "USP";
            viewModel.TareEdited1 = 10.0m;
            viewModel.MinNetWeightEdited1 = 0.0820m;
            viewModel.SharedTolerance = 0.10m;
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(AxMxUmx.LoadMinWeigh.LoadMinWeighState.Finished, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "2s, 0.10%" }, _balance.GetSetting("XP0351"));
            Assert.Equal(new[] { "0", "10.0", "0.0820" }, _balance.GetTable("XP0349").First());
            // The min weigh application (bit 0x100) is switched on.
            Assert.Equal("256", _balance.GetSetting("XP0322")[0]);
            Assert.Contains("USP", _h.LastRecord);
        }

        [Fact]
        public async Task SettingsReportReadsTheSoftwareVersionOfTheBridge()
        {
            await ConnectAsync("AxMxUmx", "AX205", s => s.SoftwareVersion = "3.42");
            _h.User.Grant(ServiceTools.ParameterSettingsReport, "ApplicationSettings/Application/View1/ServiceDocument111");
            var activity = (WeighingSettingsReportBaseActivity)await _h.RunActivityAsync(T + "AxMxUmx.Report.SettingsReport.WeighingSettingsReportActivity");

            Assert.Equal(BalanceSettingsReportState.EditModeNew, activity.State);
            Assert.Equal(_balance.Settings.SerialNumber, activity.DeviceSerialNumber);
            Assert.Equal("3.42", Assert.Single(activity.InstrumentConfigurationGroup.Items, i => i.Key == "SoftwareVersion").Value);
        }

        [Fact]
        public async Task WindowEccentricityAdjustmentWeighsTheFivePositions()
        {
            await ConnectAsync("AxWindowMC", "AX106");
            var activity = (EccentricityBaseActivity)await _h.RunActivityAsync(T + "AxWindowMC.Adjustment.Eccentricity.EccentricityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next on the empty pan and at each position, Finish.
            var screen = ViewModel<EccentricityBaseActivityViewModel>(activity);
            void Proceed() { Assert.True(screen.ProceedCommand.CanExecute(), activity.State.ToString()); screen.ProceedCommand.Execute(); }
            Proceed();
            // Centre, left, rear, right, front, centre: 0.2 mg off at most, within 0.3 mg.
            var loads = new[] { 100.0000m, 100.0002m, 99.9999m, 100.0001m, 99.9998m, 100.0000m }.GetEnumerator();
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = activity.State.ToString();
                if (now == answered) return activity.State == EccentricityState.ReadyToFinish;
                answered = now;
                if (now == "AwaitingPanEmptyConfirmation" || now.Contains("TakeoverRequest")) Proceed();
                else if (now.Contains("Unload")) _balance.Load = 0m;
                else if (now.StartsWith("AwaitingLoad") && !now.Contains("Stability")) { loads.MoveNext(); _balance.Load = (decimal)loads.Current; }
                return activity.State == EccentricityState.ReadyToFinish;
            }, "measured", 60);

            Assert.Equal(6, activity.EccentricityResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Proceed();
            await CompletedAsync(activity);
            Assert.Contains(T + "AxWindowMC.Adjustment.Eccentricity.EccentricityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task WindowLevelSensitivityAdjustmentTakesHalfTheSecondRangeAsTestLoad()
        {
            await ConnectAsync("AxWindowMC", "AX106", specify: w => w.Capacity2 = 220m);
            var activity = (PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "AxWindowMC.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivity");

            Assert.Equal(110m, activity.ReferenceWeight.Gram);
            Assert.Equal(Unit.Gram, activity.DisplayUnit);

            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next at each step the user confirms, Finish once levelled.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.Adjustment.LevelSensitivity.LevelSensitivityAdjustmentActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State.ToString() == "EmptyThePan", "started");
            screen.ProceedCommand.Execute();
            // Centre, left rear, left front, right rear, right front: no corner heavier than the centre.
            var loads = new[] { 110.0000m, 109.9998m, 110.0000m, 109.9999m, 109.9997m }.GetEnumerator();
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = activity.State.ToString();
                if (now == answered) return now == "BalanceLeveled";
                answered = now;
                // The activity leaves the Load and Unload steps itself once the pan holds the load or is empty.
                if (now.EndsWith("_Load")) { loads.MoveNext(); _balance.Load = (decimal)loads.Current; }
                else if (now.EndsWith("_Unload")) _balance.Load = 0m;
                else if (now.EndsWith("Read") || now.StartsWith("TurnLeft") || now.StartsWith("TurnRight")) screen.ProceedCommand.Execute();
                return now == "BalanceLeveled";
            }, "leveled", 60);

            Assert.Equal(110m, activity.WeightCenter.Gram);
            Assert.Equal(activity.WeightCenterStr, screen.WeightCenter);
            Assert.Equal(109.9997m, activity.WeightRightFront.Gram);
            Assert.True(screen.FinishCommand.CanExecute());
            screen.FinishCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal("Finished", activity.State.ToString());
            Assert.Contains(activity.WeightRightFrontStr, _h.LastRecord);
        }

        [Fact]
        public async Task WindowMcEccentricityTestWeighsCentreAndCornersAndPasses()
        {
            // One second of stabilization before each reading.
            await ConnectAsync("AxWindowMC", "AX106", specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            var activity = (AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity)await _h.RunActivityAsync(T + "AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen (the eccentricity base one): Start, Next on the empty pan, Finish.
            var screen = ViewModel<EccentricityBaseActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == EccentricityState.AwaitingZeroing, "started");
            screen.ProceedCommand.Execute();
            // Centre and corner loads alternate; the corners read at most 0.2 mg off the centre.
            var loads = new[] { 100.0000m, 100.0002m, 100.0000m, 99.9999m, 100.0000m, 100.0001m, 100.0000m, 99.9998m, 100.0000m }.GetEnumerator();
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = activity.State.ToString();
                if (now == answered) return activity.State == EccentricityState.Finishing;
                answered = now;
                if (now.StartsWith("RemovingLoad")) _balance.Load = 0m;
                else if (now.StartsWith("AwaitingLoad") && !now.Contains("Stability")) { loads.MoveNext(); _balance.Load = (decimal)loads.Current; }
                return activity.State == EccentricityState.Finishing;
            }, "measured", 120);

            Assert.Equal(9, activity.EccentricityResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.Finish, screen.ProceedLabel);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains(T + "AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task WindowAdjustmentWeightsMustLieBetween30And100PercentOfTheSecondRange()
        {
            await ConnectAsync("AxWindowMC", "AX106");
            var adjustment = (ExternalSensitivityAdjustmentActivityBase)await _h.RunActivityAsync(T + "AxWindowMC.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity");
            Assert.Throws<BalanceCapacityException>(() => adjustment.Settings.ConventionalWeight = new Weight(221m));
            Assert.Throws<BalanceCapacityException>(() => adjustment.Settings.ReferenceWeight = new Weight(65m));
            Assert.Throws<ArgumentException>(() => adjustment.Settings.ReferenceWeight = Weight.Zero);
            adjustment.Settings.ReferenceWeight = new Weight(66m);
            Assert.Equal(66m, adjustment.Settings.ReferenceWeight.Gram);

            var eccentricity = (EccentricityBaseActivity)await _h.RunActivityAsync(T + "AxWindowMC.Adjustment.Eccentricity.EccentricityAdjustmentActivity");
            Assert.Throws<BalanceCapacityException>(() => eccentricity.Settings.TestWeight = new Weight(221m));
            eccentricity.Settings.TestWeight = new Weight(220m);
            Assert.Equal(220m, eccentricity.Settings.TestWeight.Gram);
        }

        [Fact]
        public async Task ServiceAdjustmentFailsOnABalanceThatTakesItInServiceModeOnly()
        {
            await ConnectAsync("AxMxUmx", "AX205", s => s.SensitivityErrorPpm = 25m);
            var activity = (AxMxUmx.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "AxMxUmx.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.Completed, "refused", 30);

            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Equal(0, _balance.Mode);
            Assert.Empty(activity.ResultString);
            activity.Reset();
            await run;
            Assert.Equal(100.0025m, await WeighAsync(100m));
        }

        [Fact]
        public async Task McEccentricityTestResetDuringTheRunStartsOverWithoutRecord()
        {
            await ConnectAsync("AxWindowMC", "AX106", specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            var activity = (AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity)await _h.RunActivityAsync(T + "AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            activity.ConfirmSettings();
            await WaitForAsync(() => activity.State == EccentricityState.AwaitingZeroing, "started");

            activity.Reset();
            await run;

            Assert.Equal(EccentricityState.Initialized, activity.State);
            Assert.Equal(ExecutorResult.NotAvailable, activity.Result);
            Assert.Equal(0, activity.EccentricityResult.NumberOfTestMeasurementsFinished);
            Assert.DoesNotContain("Z", _balance.ReceivedCommands);
        }

        /// <summary>
        /// Both mass comparator eccentricity tests take a weight over only once its reading has settled, though the
        /// countdown of one second ends while the balance still settles.
        /// </summary>
        [Theory]
        [InlineData("AxMxUmx", "AX205", "PRIRONOR.Lars3.Balance.Test.Eccentricity.MC.McEccentricityTestActivity")]
        [InlineData("AxWindowMC", "AX106", T + "AxWindowMC.Test.Eccentricity.MC.McEccentricityTestActivity")]
        public async Task McEccentricityTestTakesTheWeightOverOnceTheReadingIsStable(string family, string model, string job)
        {
            await ConnectAsync(family, model, s => s.SettlingReadings = 20, specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            var activity = (EccentricityBaseActivity)await _h.RunActivityAsync(job);
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            activity.ConfirmSettings();
            await WaitForAsync(() => activity.State is EccentricityState.AwaitingPanEmptyConfirmation or EccentricityState.AwaitingZeroing, "started");
            activity.ConfirmEmptyPan();
            await WaitForAsync(() => activity.State == EccentricityState.AwaitingLoadCenter, "load");
            _balance.Load = 100m;
            await WaitForAsync(() => activity.EccentricityResult.NumberOfTestMeasurementsFinished == 1, "taken", 30);

            Assert.True(activity.EccentricityResult.TestMeasurements.First().TestWeightWeighing.IsStable);
            activity.Reset();
            await run;
        }

        [Fact]
        public async Task McEccentricityTestWeighsCentreAndCornersFromItsScreenAndFinishesWithItsRecord()
        {
            await ConnectAsync("AxMxUmx", "AX205", specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            const string job = "PRIRONOR.Lars3.Balance.Test.Eccentricity.MC.McEccentricityTestActivity";
            var activity = (EccentricityBaseActivity)await _h.RunActivityAsync(job);
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next on the empty pan; the timer takes each reading; Finish.
            var screen = ViewModel<EccentricityBaseActivityViewModel>(activity);
            void Proceed() { Assert.True(screen.ProceedCommand.CanExecute(), activity.State.ToString()); screen.ProceedCommand.Execute(); }
            Proceed();
            await WaitForAsync(() => activity.State == EccentricityState.AwaitingPanEmptyConfirmation, "started");
            Proceed();
            // Centre and corner loads alternate; the worst corner reads 0.4 mg off its centre, over 0.3 mg.
            var loads = new[] { 100.0000m, 100.0001m, 100.0000m, 99.9999m, 100.0000m, 100.0004m, 100.0000m, 99.9998m, 100.0000m }.GetEnumerator();
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = activity.State.ToString();
                if (now == answered) return activity.State == EccentricityState.ReadyToFinish;
                answered = now;
                if (now.StartsWith("AwaitingUnload")) _balance.Load = 0m;
                else if (now.StartsWith("AwaitingLoad") && !now.Contains("Stability")) { loads.MoveNext(); _balance.Load = (decimal)loads.Current; }
                return activity.State == EccentricityState.ReadyToFinish;
            }, "measured", 120);

            Assert.Equal(9, activity.EccentricityResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0.0004m, ((PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity.Test.MC.McEccentricityBaseTestActivity)activity).McEccTestResult.EccentricityDeviationAbs.Gram);
            Assert.Equal(ExecutorResult.Failed, screen.Result);
            Proceed(); // Finish
            await CompletedAsync(activity);
            Assert.Contains(job, _h.LastRecord);
            Assert.Contains("Key=\"Balance:TestResult\" Value=\"Failed\"", _h.LastRecord);
        }

        [Fact]
        public async Task McSensitivityTestWeighsEmptyLoadedAndEmptyFromItsScreenAndFinishesWithItsRecord()
        {
            await ConnectAsync("AxMxUmx", "AX205", s => s.SensitivityErrorPpm = -8m, specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            const string job = "PRIRONOR.Lars3.Balance.Test.Sensitivity.MC.McSensitivityTestActivity";
            var activity = (PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC.McSensitivityBaseTestActivity)await _h.RunActivityAsync(job);
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next on the empty pan; the timer takes each reading; Finish.
            var screen = ViewModel<PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityTestBaseActivityViewModel>(activity);
            void Proceed() { Assert.True(screen.ProceedCommand.CanExecute(), activity.State.ToString()); screen.ProceedCommand.Execute(); }
            Proceed();
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingPanEmptyConfirmation, "started");
            Proceed();
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingLoad, "empty pan taken");
            _balance.Load = 100m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingUnload, "test weight taken");
            _balance.Load = 0m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.ReadyToFinish, "measured");

            // -8 ppm of 100 g: -0.8 mg, outside 0.5 mg.
            Assert.Equal(-0.0008m, activity.Deviation.Gram);
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Proceed(); // Finish
            await CompletedAsync(activity);
            Assert.Contains(job, _h.LastRecord);
            Assert.Contains("Key=\"Balance:TestResult\" Value=\"Failed\"", _h.LastRecord);
        }

        /// <summary>
        /// A test weight put back on the pan while the unload countdown runs sends the MC sensitivity
        /// test back to the unload step; the loaded reading is not taken as the empty pan.
        /// </summary>
        [Fact]
        public async Task McSensitivityTestWaitsForTheUnloadAgainWhenTheWeightIsPutBackDuringItsCountdown()
        {
            await ConnectAsync("AxMxUmx", "AX205", s => s.SensitivityErrorPpm = -8m, specify: w => w.Repeatability.McStabilisationTimeValue = 3m);
            const string job = "PRIRONOR.Lars3.Balance.Test.Sensitivity.MC.McSensitivityTestActivity";
            var activity = (PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.MC.McSensitivityBaseTestActivity)await _h.RunActivityAsync(job);
            await ProgramHarness.ActivatedAsync(activity);
            var screen = ViewModel<PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityTestBaseActivityViewModel>(activity);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingPanEmptyConfirmation, "started");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingLoad, "empty pan taken");
            _balance.Load = 100m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingUnload, "test weight taken");
            _balance.Load = 0m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingWithoutWeightTakeoverRequestTimed, "unload countdown");
            _balance.Load = 100m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingUnload
                || activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.ReadyToFinish, "weight put back");
            Assert.Equal(PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.AwaitingUnload, activity.State);

            _balance.Load = 0m;
            await WaitForAsync(() => activity.State == PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test.SensitivityState.ReadyToFinish, "measured");
            Assert.Equal(-0.0008m, activity.Deviation.Gram);
        }

        [Fact]
        public async Task LoadMinWeighAsksForTheConnectionWhenNoBalanceIsConnected()
        {
            await ConnectAsync("AxMxUmx", "AX205");
            await _h.Core.DisconnectAsync(default);
            await _h.WaitIdleAsync();

            var requests = _h.ConnectionRequests;
            try { await _h.RunActivityAsync(T + "AxMxUmx.LoadMinWeigh.LoadMinWeighActivity"); } catch (Exception) { }

            Assert.Equal(requests + 1, _h.ConnectionRequests);
            Assert.IsNotType<AxMxUmx.LoadMinWeigh.LoadMinWeighActivity>(_h.Executor.CurrentActivity);
        }

        [Fact]
        public async Task ExternalRepeatabilityAbaTestReadsTheAbaCyclesToItsResultAndRecord()
        {
            // One second of stabilization before each reading.
            await ConnectAsync("AxMxUmx", "AX205", specify: w => w.Repeatability.McStabilisationTimeValue = 1m);
            var activity = (ExternalRepeatabilityAbaBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Test.Repeatability.ABA.External.ExternalRepeatabilityAbaTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var screen = ViewModel<RepeatabilityAbaBaseTestActivityViewModel>(activity);
            screen.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "settings confirmed");
            screen.ProceedCommand.Execute();
            // A and B alternate on the pan, unloaded in between; the timer takes each reading.
            var loads = new[] { 100.0000m, 100.0002m, 100.0000m, 100.0001m, 100.0000m, 100.0003m, 100.0000m }.GetEnumerator();
            var answered = RepeatabilityState.Initialized;
            await WaitForAsync(() =>
            {
                var now = activity.State;
                if (now == answered) return now == RepeatabilityState.ReadyToFinish;
                answered = now;
                if (now == RepeatabilityState.AwaitingTestWeightLoad && loads.MoveNext()) _balance.Load = (decimal)loads.Current;
                else if (now == RepeatabilityState.AwaitingTestWeightUnload) _balance.Load = 0m;
                return now == RepeatabilityState.ReadyToFinish;
            }, "cycles", 90);

            // Three cycles, B - (A1 + A2) / 2: 0.2, 0.1 and 0.3 mg.
            Assert.Equal(7, activity.RepAbaTestResult.NumberOfIndividualMeasurementsFinished);
            Assert.Equal(0.0002m, activity.RepAbaTestResult.MeanDifference.Gram);
            Assert.Equal(0.0003m, activity.RepAbaTestResult.MaxDifference.Gram);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.Finish, screen.ProceedLabel);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("ExternalRepeatabilityAbaTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task McLinearityDifferentialTestTaresEachPreloadAndFinishesWithItsRecord()
        {
            await ConnectAsync("AxMxUmx", "AX205", specify: w => w.Linearity = new ConfigurationLinearity { ReferenceWeight = 100m, Tolerance = 0.0002m, MaxCap = 200m });
            var activity = (LinearityDifferentialBaseTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Test.Linearity.Differential.MC.McLinearityDifferentialTestActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var screen = ViewModel<LinearityDifferentialBaseTestActivityViewModel>(activity);
            // Waits for the state, then loads the pan or (no load) presses Next.
            async Task Next(LinearityTestState state, decimal? load = null)
            {
                await WaitForAsync(() => activity.State == state, state.ToString());
                if (load != null) _balance.Load = load.Value;
                else { Assert.True(screen.ProceedCommand.CanExecute(), state.ToString()); screen.ProceedCommand.Execute(); }
            }
            await Next(LinearityTestState.AwaitingSettingsConfirmation);
            await Next(LinearityTestState.AwaitingPanEmptyConfirmation);
            // 200 g in 100 g steps: the test weight on the empty pan, then on the tared 100 g preload.
            await Next(LinearityTestState.AwaitingTestWeightLoad, 100.0000m);
            await Next(LinearityTestState.AwaitingTestWeightTakeoverRequest);
            await Next(LinearityTestState.AwaitingPreloadMove, 0m);
            await Next(LinearityTestState.AwaitingPreload, 100.0000m);
            await Next(LinearityTestState.AwaitingPreloadWeightTakeoverRequest);
            await Next(LinearityTestState.AwaitingTestWeightLoad, 200.0001m);
            await Next(LinearityTestState.AwaitingTestWeightTakeoverRequest);
            await WaitForAsync(() => activity.State == LinearityTestState.ReadyToFinish, "tested", 30);

            Assert.Equal(ExecutorResult.Passed, screen.Result);
            // The readings 100.0000 and 100.0001 g lie 0.05 mg off their mean.
            Assert.Equal(0.00005m, activity.LinTestResult.LinearityDeviation.Gram);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("McLinearityDifferentialTestActivity", _h.LastRecord);
        }
    }
}
