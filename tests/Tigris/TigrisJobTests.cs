using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Eccentricity;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Test;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.TigrisBalances;
using PRIRONOR.Lars3.Balance.TigrisBalances.Data.SystemNumber;
using PRIRONOR.Lars3.Balance.TigrisBalances.Inspections.ServiceMenuLock;
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;
using TB = PRIRONOR.Lars3.Balance.TigrisBalances;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The Tigris and WXS/WXT jobs (part 008) run to their result through the program: each
    /// activity is started by the executor on a simulated modular balance, its prompts are
    /// answered as the operator would (weights put on and taken off, readings taken, values
    /// entered) and the result it computes is checked.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class TigrisJobTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        private Task ConnectTigrisAsync(Action<SimulatedBalanceSettings> setUp = null) => ConnectAsync("Tigris", "XP205/A", setUp);

        private Task ConnectWxsWxtAsync(Action<SimulatedBalanceSettings> setUp = null) => ConnectAsync("WxsWxt", "WXSS205DU", setUp);

        /// <summary>
        /// Answers a weighing test until <paramref name="done"/>: confirms the empty pan, puts the
        /// next load on when asked to load, takes it off when asked to unload, and takes each
        /// reading once per prompt.
        /// </summary>
        private async Task OperateAsync(Func<string> state, Action confirmEmptyPan, Action takeWeight, Func<decimal> nextLoad, Func<bool> done, string what)
        {
            string answered = null;
            await WaitForAsync(() =>
            {
                var now = state();
                if (now == answered) return done();
                answered = now;
                if (now == "AwaitingPanEmptyConfirmation") confirmEmptyPan();
                else if (now.Contains("Unload")) _balance.Load = 0m;
                else if (now.StartsWith("AwaitingLoad") && !now.Contains("Stability") || now == "AwaitingTestWeightLoad") _balance.Load = nextLoad();
                else if (now.Contains("TakeoverRequest"))
                {
                    try { takeWeight(); } catch (InvalidOperationException) { answered = null; }
                }
                return done();
            }, what, 60);
        }

        /// <summary>The newest record of the job (the reconnect after a restart may write one after it).</summary>
        private string RecordOf(string job)
        {
            var folder = Path.GetDirectoryName(((PRIRONOR.Lars3.Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>()).LastRecordFile);
            return Directory.GetFiles(folder).OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).Last(r => r.Contains(T + job));
        }

        /// <summary>
        /// The min weigh methods of the balance (XM1004 slot, name, test parameters): the first
        /// with a range up to 10 g tare and 0.082 g smallest net weight (XM1005) and the weighing
        /// parameters (XM1006), the others with empty ranges.
        /// </summary>
        private static void MinWeighMethods(SimulatedBalanceSettings settings, params string[][] methods)
        {
            settings.FactoryTables.RemoveAll(t => t.Code.StartsWith("XM100"));
            settings.FactoryTables.Add(new IndexedSetting("XM1004", 1, methods));
            settings.FactoryTables.Add(new IndexedSetting("XM1005", 2, Enumerable.Range(0, 3 * methods.Length).Select(i => new[] { (i / 3 + 1).ToString(), (i % 3).ToString(), i == 0 ? "10.0" : "0", i == 0 ? "0.0820" : "0" }).ToArray()));
            settings.FactoryTables.Add(new IndexedSetting("XM1006", 2, Enumerable.Range(0, 4).Select(i => new[] { "1", i.ToString(), "0" }).ToArray()));
        }

        [Theory]
        [InlineData("Tigris", "Adjustment.Eccentricity.EccentricityAdjustmentActivity")]
        [InlineData("WxsWxt", "WxsWxt.Adjustment.Eccentricity.EccentricityAdjustmentActivity")]
        public async Task EccentricityAdjustmentWeighsTheFivePositionsAndPassesWithinTheTolerance(string family, string job)
        {
            await (family == "Tigris" ? ConnectTigrisAsync() : ConnectWxsWxtAsync());
            var activity = (EccentricityBaseActivity)await _h.RunActivityAsync(T + job);
            await ProgramHarness.ActivatedAsync(activity);
            // Through its screen: Start, Next on the empty pan and at each position, Finish.
            var screen = ViewModel<EccentricityBaseActivityViewModel>(activity);
            void Proceed() { Assert.True(screen.ProceedCommand.CanExecute(), activity.State.ToString()); screen.ProceedCommand.Execute(); }
            Proceed();
            // Centre, left, rear, right, front, centre: 0.2 mg off at most, within 0.3 mg.
            var loads = new[] { 100.0000m, 100.0002m, 99.9999m, 100.0001m, 99.9998m, 100.0000m }.GetEnumerator();
            await OperateAsync(() => activity.State.ToString(), Proceed, Proceed,
                () => { loads.MoveNext(); return (decimal)loads.Current; }, () => activity.State == EccentricityState.ReadyToFinish, "measured");

            Assert.Equal(6, activity.EccentricityResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0.0002m, activity.EccentricityResult.EccentricityDeviationAbs.Gram);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            Proceed();
            await CompletedAsync(activity);
            Assert.Contains(T + job, _h.LastRecord);
        }

        [Fact]
        public async Task InternalServiceAdjustmentActivityCorrectsTheSensitivityWithTheBuiltInWeights()
        {
            await ConnectTigrisAsync(s => s.SensitivityErrorPpm = 25m);
            var activity = (TB.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "adjusted", 30);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(2, activity.NumberOfInternalWeights);
            Assert.Equal(1, _balance.Mode);
            // 25 ppm of the built-in 200 g: 0.0025 %.
            Assert.Equal(0.0025m.ToString("0.000000", System.Globalization.CultureInfo.CurrentCulture) + " %", activity.ResultString);
            activity.Finish();
            await run;
            Assert.Contains("InternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Theory]
        [InlineData("X_Precision", "XP203S")]
        [InlineData("Tigris", "XP205/A")]
        [InlineData("WxsWxt", "WXSS205DU")]
        public async Task InternalUserAdjustmentAdjustsWithTheBuiltInWeightFromItsScreen(string family, string model)
        {
            await ConnectAsync(family, model, s => s.SensitivityErrorPpm = 25m);
            var activity = (SensitivityAdjustmentActivityBase)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity.InternalUserSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var viewModel = ViewModel<SensitivityAdjustmentActivityViewModelBase>(activity);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish && activity.Result != ExecutorResult.NotAvailable, "adjusted", 30);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(activity);
            Assert.Contains("InternalUserSensitivityAdjustmentActivity", _h.LastRecord);
            Assert.Equal(200.0000m, await WeighAsync(200m));
        }

        [Fact]
        public async Task ExternalServiceAdjustmentActivitySwitchesToServiceModeAndSignalsTheOperatorToAdjustAtTheBalance()
        {
            await ConnectTigrisAsync(s => s.SensitivityErrorPpm = 9m);
            var activity = (TB.Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "Adjustment.Sensitivity.ExternalService.ExternalServiceSensitivityAdjustmentActivity");
            Assert.True(activity.UsingConventional);
            var viewModel = ViewModel<SensitivityAdjustmentActivityViewModelBase>(activity);
            await ProgramHarness.ActivatedAsync(activity);
            viewModel.ProceedCommand.Execute(); // Start
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "signalled", 30);

            // The adjustment itself is done at the balance (to its weight, M19): the program gives no result of its own.
            Assert.Equal(ExecutorResult.NotAvailable, activity.Result);
            Assert.Equal(1, _balance.Mode);
            Assert.Equal("M12", _balance.ReceivedCommands.Last(c => !c.StartsWith("XP0600") && !c.StartsWith("I")));
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute(); // Finish
            await CompletedAsync(activity);
            Assert.Contains("ExternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
            Assert.Equal(200.0000m, await WeighAsync(200m));
        }

        [Fact]
        public async Task FunctionTestFailsWhenOneFunctionFails()
        {
            await ConnectTigrisAsync();
            var checklist = (ChecklistActivity)await _h.RunActivityAsync(T + "Checklist.FunctionTest.FunctionTestActivity");
            // Through its screen: each function checked, then Finish.
            var screen = ViewModel<TB.Checklist.FunctionTest.FunctionTestActivityViewModel>(checklist);
            Assert.Equal(6, screen.Checklist.Count());
            foreach (var item in screen.Checklist)
                item.Options.First(o => o.RelatedResult == (item.Identifier == "PerformTouchScreenTest" ? ExecutorResult.Failed : ExecutorResult.Passed)).IsChecked = true;
            Assert.Equal(ChecklistActivityState.ReadyToFinish, checklist.State);

            Assert.True(screen.ProceedCommand.CanExecute());
            screen.ProceedCommand.Execute();
            await CompletedAsync(checklist);

            Assert.Equal(ExecutorResult.Failed, checklist.Result);
            Assert.Contains("Balance:PerformTouchScreenTest", _h.LastRecord);
        }

        [Fact]
        public async Task SystemNumberActivityReadsBothNumbersAndWritesTheNewOnes()
        {
            await ConnectTigrisAsync(s => s.FactoryTables.Add(new IndexedSetting("XP0345", 1, new[] { "1", "SE-0001" }, new[] { "2", "BR-0002" })));
            var activity = (SystemNumberActivity)await _h.RunActivityAsync(T + "Data.SystemNumber.SystemNumberActivity");
            // Through its screen: the new bridge number entered, then Next writes both.
            var screen = ViewModel<SystemNumberActivityViewModel>(activity);
            // The activation copies the numbers read into the new ones last (the electronics' number).
            await WaitForAsync(() => screen.NewSeparateElectronicSystemNumber == "SE-0001" && screen.ProceedCommand.CanExecute(), "read");
            Assert.Equal("SE-0001", screen.CurrentSeparateElectronicSystemNumber);
            Assert.Equal("BR-0002", screen.CurrentBridgeSystemNumber);

            screen.NewBridgeSystemNumber = "BR-0815";
            Assert.True(activity.HasUnsavedData);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(SystemNumberActivityState.FinishedState, screen.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { new[] { "1", "SE-0001" }, new[] { "2", "BR-0815" } }, _balance.GetTable("XP0345"));
            Assert.Contains("BR-0815", _h.LastRecord);
        }

        [Fact]
        public async Task ServiceMenuLockActivityWritesTheLockAndRestartsTheBalance()
        {
            await ConnectTigrisAsync();
            var activity = (ServiceMenuLockActivity)await _h.RunActivityAsync(T + "Inspections.ServiceMenuLock.ServiceMenuLockActivity");
            // Through its screen: the lock chosen, then Finish writes it.
            var screen = ViewModel<ServiceMenuLockActivityViewModel>(activity);
            Assert.Equal(ServiceMenuLockState.Ready, screen.State);
            Assert.Equal(PRIRONOR.Lars3.Balance.ServiceMenuLock.Unlocked, screen.ServiceMenuLock);

            screen.ServiceMenuLock = PRIRONOR.Lars3.Balance.ServiceMenuLock.Locked;
            Assert.True(activity.HasUnsavedData);
            screen.FinishCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "1" }, _balance.GetSetting("XP0366"));
            Assert.Equal("XP0400", _balance.ReceivedCommands.Last(c => c.StartsWith("XP0")));
            Assert.Contains("Balance:ServiceMenuLockTitle", RecordOf("Inspections.ServiceMenuLock.ServiceMenuLockActivity"));
        }

        [Fact]
        public async Task LoadMinWeighWritesTheNewMethodIntoTheFreeSlotAndSelectsIt()
        {
            // Slot 1 holds a method (XM1004 name and test parameters, XM1005 ranges, XM1006 weighing
            // parameters), slot 2 is free.
            await ConnectTigrisAsync(s => MinWeighMethods(s, new[] { "1", "USP", "2s, 0.10%" }, new[] { "2", "", "" }));
            var activity = (LoadMinWeighActivity)await _h.RunActivityAsync(T + "LoadMinWeigh.LoadMinWeighActivity");
            await WaitForAsync(() => activity.State == LoadMinWeighState.InInitState, "read");
            Assert.Equal(new[] { "USP", "" }, activity.LoadMinWeighDataSettings.MinWeighDataList.Select(m => m.MethodName));
            Assert.Equal("0.10", activity.LoadMinWeighDataSettings.MinWeighDataList[0].WeighingTolerance);

            activity.CreateNewMinWeigh();
            var method = activity.LoadMinWeighDataSettings.SelectedMinWeighData;
            Assert.Equal(2, method.Id);
            method.MethodName = "ABS";
            method.Tare1 = "20.0";
            method.SmallestNetWeight1 = "0.0500";
            method.WeighingTolerance = "0.10";
            // Weighing settings, then the range values: each step writes what was entered.
            await activity.Proceed();
            await activity.Proceed();
            await activity.Proceed();
            await _h.WaitIdleAsync();

            Assert.Equal(LoadMinWeighState.Finished, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "2", "ABS", "2s, 0.10%" }, _balance.GetTable("XM1004")[1]);
            var range1 = _balance.GetTable("XM1005").Single(r => r[0] == "2" && r[1] == "0");
            Assert.Equal(new[] { 20m, 0.05m }, range1.Skip(2).Select(v => decimal.Parse(v, System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal(new[] { "2" }, _balance.GetSetting("M34"));
            Assert.Contains("XM0014", _balance.ReceivedCommands);
            Assert.Contains("ABS", _h.LastRecord);
        }

        [Fact]
        public async Task WxsWxtExternalRepeatabilityTestWeighsTheSeriesAndFailsOverTheTolerance()
        {
            await ConnectWxsWxtAsync();
            var test = (RepeatabilityBaseTestActivity)await _h.RunActivityAsync(T + "WxsWxt.Test.Repeatability.External.ExternalRepeatabilityTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            // Three readings of the 100 g weight spread by 0.5 mg: beyond the 0.2 mg tolerance.
            var loads = new[] { 100.0000m, 100.0005m, 99.9995m, 100m, 100m }.GetEnumerator();
            await OperateAsync(() => test.State.ToString(), test.ConfirmPanEmpty, test.TakeWeight,
                () => { loads.MoveNext(); return (decimal)loads.Current; }, () => test.State == RepeatabilityState.ReadyToFinish, "series");

            Assert.Equal(3, test.RepeatTestResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0.0005m, Math.Round(test.RepeatTestResult.StandardDeviation.Gram, 6));
            Assert.Equal(ExecutorResult.Failed, test.Result);
            test.Finish();
            await run;
            Assert.Contains("ExternalRepeatabilityTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task WxsWxtInternalRepeatabilityTestLoadsTheBuiltInWeightThreeTimes()
        {
            await ConnectWxsWxtAsync();
            var test = (InternalRepeatabilityBaseTestActivity)await _h.RunActivityAsync(T + "WxsWxt.Test.Repeatability.Internal.InternalRepeatabilityTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            // Through its screen: Start (which confirms the settings), Next on the empty pan, Finish.
            var screen = ViewModel<InternalRepeatabilityBaseTestActivityViewModel>(test);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "empty pan");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.ReadyToFinish, "series", 60);

            Assert.Equal(3, test.RepeatTestResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(0m, test.RepeatTestResult.StandardDeviation.Gram);
            Assert.Equal(ExecutorResult.Passed, test.Result);
            Assert.Contains(_balance.ReceivedCommands, c => c.StartsWith("XP0328 ") && c != "XP0328 0");
            screen.ProceedCommand.Execute();
            await CompletedAsync(test);
            Assert.Contains("InternalRepeatabilityTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task WxsWxtExternalSensitivityTestFindsTheSensitivityErrorOfTheBalance()
        {
            await ConnectWxsWxtAsync(s => s.SensitivityErrorPpm = 25m);
            var test = (SensitivityTestBaseActivity)await _h.RunActivityAsync(T + "WxsWxt.Test.Sensitivity.ExternalSensitivityTestActivity");
            await ProgramHarness.ActivatedAsync(test);
            var run = test.StartAsync();
            test.ConfirmSettings(true);
            await OperateAsync(() => test.State.ToString(), () => { }, test.TakeWeight, () => 100m, () => test.State == SensitivityState.ReadyToFinish, "tested");

            // 100 g is read with the sensitivity error of +25 ppm: 2.5 mg off, over the 0.5 mg tolerance.
            Assert.Equal(0.0025m, test.SensitivityTestResult.Deviation.Gram);
            test.Finish();
            await run;
            Assert.Equal(ExecutorResult.Failed, test.Result);
            Assert.Contains("ExternalSensitivityTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task InternalServiceAdjustmentFailsOnABalanceWithoutBuiltInWeights()
        {
            await ConnectTigrisAsync(s => s.BuiltInWeights = 0);
            var activity = (TB.Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity)await _h.RunActivityAsync(T + "Adjustment.Sensitivity.InternalService.InternalServiceSensitivityAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(activity);
            var run = activity.StartAsync();
            await WaitForAsync(() => activity.State == SensitivityAdjustmentState.ReadyToFinish, "refused", 30);

            Assert.Equal(0, activity.NumberOfInternalWeights);
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Empty(activity.ResultString);
            activity.Finish();
            await run;
            Assert.Contains("InternalServiceSensitivityAdjustmentActivity", _h.LastRecord);
        }

        [Fact]
        public async Task SystemNumberActivityAcceptsOnlyTwelveLettersDigitsDashesAndUnderscores()
        {
            await ConnectTigrisAsync(s => s.FactoryTables.Add(new IndexedSetting("XP0345", 1, new[] { "1", "SE-0001" }, new[] { "2", "BR-0002" })));
            var activity = (SystemNumberActivity)await _h.RunActivityAsync(T + "Data.SystemNumber.SystemNumberActivity");
            // The activation copies the numbers read into the new ones last (the electronics' number).
            await WaitForAsync(() => activity.NewSeparateElectronicSystemNumber == "SE-0001", "read");

            Assert.Throws<ArgumentException>(() => activity.NewBridgeSystemNumber = "BR-0123456789");
            Assert.Throws<ArgumentException>(() => activity.NewSeparateElectronicSystemNumber = "SE 0001");
            activity.NewSeparateElectronicSystemNumber = "se_0001";
            activity.NewBridgeSystemNumber = "";
            await activity.Proceed();
            await _h.WaitIdleAsync();

            Assert.Equal(new[] { new[] { "1", "se_0001" }, new[] { "2", "" } }, _balance.GetTable("XP0345"));
            // A finished activity offers no further step.
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => activity.Proceed());
        }

        [Fact]
        public async Task LoadMinWeighOffersANewMethodOnlyInAFreeSlotAndDeletingAMethodFreesItsSlot()
        {
            // The balance holds one method whose test parameters name no expansion factor.
            await ConnectTigrisAsync(s => MinWeighMethods(s, new[] { "1", "USP", "0.10" }));
            var activity = (LoadMinWeighActivity)await _h.RunActivityAsync(T + "LoadMinWeigh.LoadMinWeighActivity");
            await WaitForAsync(() => activity.State == LoadMinWeighState.InInitState, "read");
            var method = activity.LoadMinWeighDataSettings.MinWeighDataList.Single();
            Assert.Equal("USP", method.MethodName);
            Assert.Equal("0.0", method.WeighingTolerance);
            Assert.Equal(ExpansionFactor.k2, method.SelectedExpansionFactor);
            Assert.Throws<InvalidOperationException>(() => activity.CreateNewMinWeigh());
            var state = activity.State;

            await activity.DeleteMinWeigh(1);

            // The deleted method was not the selected one: the activity stays where it was.
            Assert.Equal(state, activity.State);
            Assert.Equal(new[] { "1", "", "" }, _balance.GetTable("XM1004").Single());
            Assert.Equal(new[] { "0", "0", "0" }, _balance.GetTable("XM1005").Where(r => r[0] == "1").Select(r => r[3]));
            Assert.False(method.ShowData);
            activity.CreateNewMinWeigh();
            Assert.Equal(1, activity.LoadMinWeighDataSettings.SelectedMinWeighData.Id);
        }
    }

    /// <summary>
    /// The Tigris jobs that read the weighing bridge and terminal of the balance (I14): the home and
    /// the type data.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class TigrisPartsTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        [Fact]
        public async Task HomeActivityReadsTheBridgeAndTerminalOfTheModularBalance()
        {
            await ConnectAsync("Tigris", "XP205/A", Xp205Parts);
            var home = Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => home.IsUpdated, "updated");

            var state = home.TigrisBalanceState;
            Assert.Equal("X205T/A", state.BridgeModelDesignation);
            Assert.Equal("PEAT", state.TerminalModelDesignation);
            // The DSM model XP205/A has the bridge X205T/A and the terminal PEAT.
            Assert.True(state.BridgeModelIsOk);
            Assert.True(state.TerminalModelIsOk);
            Assert.Equal(_balance.Settings.SerialNumber, state.BridgeSerialNumber);
            Assert.True(state.BridgeSerialNumberIsOk);
            Assert.Contains(_balance.Settings.SerialNumber, _h.LastRecord);
        }

        [Fact]
        public async Task WxsWxtTypeDataActivityLoadsTheSelectedSetOfTheBridgeIntoTheBalance()
        {
            // One type data set of the bridge (its five elements each set one value of the balance)
            // and one of the terminal; the balance keeps the model and number loaded (XP0301, XP0303).
            const string typeData = "<TypeData><Model Designation=\"WXS205SDU\" PartNumber=\"1\"><TypeDataSet Key=\"KD\" Tdnr=\"1.2.3.4.6\" /></Model>"
                + "<Model Designation=\"SWT\" PartNumber=\"2\"><TypeDataSet Key=\"TT\" Tdnr=\"1.2.3.4.5.1\" /></Model>"
                + "<Element Type=\"HW\" Number=\"1\"><Command>M11 60</Command></Element><Element Type=\"ZL\" Number=\"2\"><Command>XP0325 1.0001</Command></Element>"
                + "<Element Type=\"QL\" Number=\"3\"><Command>XP0357 3</Command></Element><Element Type=\"ST\" Number=\"4\"><Command>XM1030 730</Command></Element>"
                + "<Element Type=\"KD\" Number=\"6\"><Command>M37 90</Command></Element></TypeData>";
            await ConnectAsync("WxsWxt", "WXSS205DU", typeDataXml: typeData);
            var activity = (TB.WxsWxt.TypeData.TypeDataActivity)await _h.RunActivityAsync(T + "WxsWxt.TypeData.TypeDataActivity");
            await WaitForAsync(() => activity.State == TypeDataActivityState.AwaitingSelection, "read");
            Assert.True(activity.HasTerminal);
            Assert.Equal("1.2.3.4.5", activity.MainTdnr.ToString());
            Assert.Equal("SWT", activity.TerminalModel.Designation);

            activity.SelectedTypeDataSet = activity.MainTypeDataSets.Single();
            await activity.DownloadSelectedTypeSet();

            Assert.Equal(TypeDataActivityState.ReadyToFinish, activity.State);
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "60" }, _balance.GetSetting("M11"));
            Assert.Equal(new[] { "90" }, _balance.GetSetting("M37"));
            Assert.Equal(new[] { "WXS205SDU" }, _balance.GetSetting("XP0301"));
            Assert.Equal(new[] { "1.2.3.4.6" }, _balance.GetSetting("XP0303"));
            Assert.Contains("XA0002", _balance.ReceivedCommands);
            activity.Finish();
            Assert.Contains("1.2.3.4.6", _h.LastRecord);
        }

        [Fact]
        public async Task WxsWxtBridgeWithoutTerminalIsReadAloneForItsTypeData()
        {
            await ConnectAsync("WxsWxt", "WXS205SDU");
            var activity = (TB.WxsWxt.TypeData.TypeDataActivity)await _h.RunActivityAsync(T + "WxsWxt.TypeData.TypeDataActivity");
            await WaitForAsync(() => activity.State == TypeDataActivityState.AwaitingSelection, "read");

            Assert.False(activity.HasTerminal);
            Assert.Equal("1.2.3.4.5", activity.MainTdnr.ToString());
            Assert.Null(activity.TerminalTdnr);
            Assert.Null(activity.TerminalModel);
            // No type data of the model is installed: there is nothing to load.
            Assert.Null(activity.MainModel);
            await Assert.ThrowsAsync<InvalidOperationException>(() => activity.DownloadSelectedTypeSet());
        }
    }
}
