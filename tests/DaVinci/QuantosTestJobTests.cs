using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.DaVinci.Quantos;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DaVinci
{
    /// <summary>
    /// The Quantos minimum weigh and powder dosing tests (part 006) through the program, on a
    /// simulated DaVinci balance with a sample changer: the pin of the head sets the 1 g test weight
    /// down, the powder head doses 50 mg per XM0059; the balance reads 0.2 % high.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class QuantosTestJobTests : SicsBalanceTestBase
    {
        private const string Model = "DaVinci";

        public override async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = Model, SensitivityErrorPpm = 2000m };
            // I14: the balance and a sample changer (then no draft shield door is moved).
            settings.FactoryTables.Add(new IndexedSetting("I14", 1,
                new[] { "0", "1", "Balance" }, new[] { "0", "2", "SampleChanger" }, new[] { "1", "1", Model }, new[] { "1", "2", "SC" },
                new[] { "2", "1", Model }, new[] { "2", "2", "SC" }, new[] { "3", "1", "2.10" }, new[] { "3", "2", "1.0" },
                new[] { "4", "1", settings.SerialNumber }, new[] { "4", "2", "SC1" }, new[] { "5", "1", settings.Tdnr }, new[] { "5", "2", "1" }));
            foreach (var code in new[] { "XM0058", "XM0052", "XM0055", "RM49" })
                settings.FactorySettings[code] = new[] { "0" };
            // Positions (XM0041) and extents (XM1092, third value) of lift 5, pin 6 and changer 8.
            settings.FactoryTables.Add(new IndexedSetting("XM0041", 1, new[] { "5", "2.0" }, new[] { "6", "1.0" }));
            settings.FactoryTables.Add(new IndexedSetting("XM1092", 1, new[] { "5", "0", "50.0", "0", "0" }, new[] { "6", "0", "5.8", "0", "0" }, new[] { "8", "0", "62", "0", "0" }));
            // The head's tag (XM0057 reader 0): type, dose limit and doses made.
            settings.FactoryTables.Add(new IndexedSetting("XM0057", 2, new[] { "0", "1", "S", "QA000-W" }, new[] { "0", "2", "I", "250" }, new[] { "0", "3", "I", "0" }));
            await StartConnectedAsync(settings, Specifications());
        }

        /// <summary>
        /// The balance's minimum weight (8.2 mg here) must not exceed the smallest net weight the
        /// customer weighs: 10 mg passes, 5 mg fails.
        /// </summary>
        [Theory]
        [InlineData(10, true)]
        [InlineData(5, false)]
        public async Task MinWeighTestWeighsTheTestWeightTenTimesAndComputesTheMinimumWeight(int smallestNetWeightMilligram, bool passed)
        {
            var activity = (MinWeighTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.MinWeighTestActivity");
            // Through its screen: the data entered, then Next through the steps to the result.
            var screen = ViewModel<MinWeighTestActivityViewModel>(activity);
            await WaitForAsync(() => screen.State == MinWeighTestState.EnterMinWeighData, "data entry");
            Assert.Throws<ArgumentException>(() => screen.Activity.SmallestNetWeight = new Weight(0m, Unit.Gram));
            Assert.Throws<ArgumentException>(() => screen.Activity.ProcessTolerance = 1.005m);
            screen.Activity.SelectedNumberOfTareWeights = NumberOfTareWeights.Two;
            Assert.Equal(32.5m, activity.OverallTareWeight.Gram);
            screen.Activity.SmallestNetWeight = new Weight(smallestNetWeightMilligram, Unit.Milligram);
            Assert.True(activity.HasUnsavedData);

            async Task Next(params MinWeighTestState[] to)
            {
                Assert.True(screen.ProceedCommand.CanExecute());
                screen.ProceedCommand.Execute();
                await WaitForAsync(() => to.Contains(screen.State) && screen.ProceedCommand.CanExecute(), to[0].ToString(), 60);
            }
            await Next(MinWeighTestState.PutSupportOnPanState);
            await Next(MinWeighTestState.AdjustMwCarrierState);
            Assert.Contains("RM49 1 1 \"Tareholder positioning screen\"", _balance.ReceivedCommands);

            await Next(MinWeighTestState.ReadyToFinish, MinWeighTestState.ReadyToFinishWithError);

            // 1 g read 0.2 % high ten times: no spread, so 0.41 d (0.041 mg) stands for it:
            // 0.041 mg * k 2 / 1 % = 8.2 mg.
            Assert.Equal(10, activity.MinWeighMeasurements.Count);
            Assert.All(activity.MinWeighMeasurements, m => Assert.Equal(1.002m, m.SampleWeight.Reading.Gram - m.ZeroLoad.Reading.Gram));
            Assert.Equal(1.002m, activity.Average.Gram);
            Assert.Equal(0m, activity.StandardDeviation.Gram);
            Assert.Equal(0.0082m, activity.MinimumWeight.Gram);
            Assert.Equal(passed, activity.IsTestPassed);
            Assert.Equal(passed ? MinWeighTestState.ReadyToFinish : MinWeighTestState.ReadyToFinishWithError, activity.State);
            Assert.Equal(0m, _balance.Load);
            Assert.Equal(new[] { "0" }, _balance.GetSetting("XM0052"));

            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Contains("PRIRONOR.Lars3.Balance.DaVinci.Quantos.MinWeighTestActivity", _h.LastRecord);
        }

        /// <summary>
        /// Under a culture with a decimal comma the positions the balance sends with a point keep
        /// their value: the pin goes to its extent 5.8 and the lift (at 2.0) by its extent less the offset.
        /// </summary>
        [Theory]
        [InlineData("120", "XM0041 5 91.0")]
        [InlineData("50.5", "XM0041 5 23.0")]
        [InlineData("50.0", "XM0041 5 22.5")]
        public async Task MinWeighTestUnderACommaCultureMovesThePinAndTheLiftToThePositionsTheBalanceSends(string liftExtent, string liftMove)
        {
            _balance.Handle("XM1092 5 0 " + liftExtent + " 0 0");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var activity = (MinWeighTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.MinWeighTestActivity");
                var screen = ViewModel<MinWeighTestActivityViewModel>(activity);
                await WaitForAsync(() => screen.State == MinWeighTestState.EnterMinWeighData, "data entry");
                screen.Activity.SmallestNetWeight = new Weight(0.01m, Unit.Gram);
                foreach (var step in new[] { MinWeighTestState.PutSupportOnPanState, MinWeighTestState.AdjustMwCarrierState, MinWeighTestState.ReadyToFinish })
                {
                    screen.ProceedCommand.Execute();
                    await WaitForAsync(() => screen.ProceedCommand.CanExecute() && (screen.State == step || screen.State == MinWeighTestState.ErrorState), step.ToString(), 60);
                    Assert.Equal(step, activity.State);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Contains(liftMove, _balance.ReceivedCommands);
            Assert.Contains("XM0041 6 \"5.8\"", _balance.ReceivedCommands);
        }

        [Fact]
        public async Task MinWeighTestRefusesAnotherHeadAndUnlocksItThenGoesOnWithTheRightOne()
        {
            _balance.Handle("XM0057 0 1 S QA075-P");
            var activity = (MinWeighTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.MinWeighTestActivity");
            await WaitForAsync(() => activity.State == MinWeighTestState.EnterMinWeighData, "data entry");
            activity.SmallestNetWeight = new Weight(0.01m, Unit.Gram);
            await activity.Proceed();
            await activity.Proceed();

            Assert.Equal(MinWeighTestState.InWrongHeadTypeState, activity.State);
            Assert.Equal("XM0052 0", _balance.ReceivedCommands.Last(c => c.StartsWith("XM0052")));
            Assert.DoesNotContain(_balance.ReceivedCommands, c => c.StartsWith("RM49 1"));

            _balance.Handle("XM0057 0 1 S QA000-W");
            await activity.Proceed();
            Assert.Equal(MinWeighTestState.AdjustMwCarrierState, activity.State);
            Assert.Equal(new[] { "1" }, _balance.GetSetting("XM0052"));
        }

        [Fact]
        public async Task MinWeighTestStopsWhenTheDosingLiftCannotReachTheTestPosition()
        {
            // The lift stands at 30 of its 50: the move by 20.5 towards the pan would pass its end.
            _balance.Handle("XM0041 5 30.0");
            var activity = (MinWeighTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.MinWeighTestActivity");
            var screen = ViewModel<MinWeighTestActivityViewModel>(activity);
            await WaitForAsync(() => screen.State == MinWeighTestState.EnterMinWeighData, "data entry");
            screen.Activity.SmallestNetWeight = new Weight(0.01m, Unit.Gram);
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == MinWeighTestState.PutSupportOnPanState && screen.ProceedCommand.CanExecute(), "support");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.ProceedCommand.CanExecute() && (screen.State == MinWeighTestState.ErrorState || screen.State == MinWeighTestState.AdjustMwCarrierState), "moved", 60);

            Assert.Equal(MinWeighTestState.ErrorState, activity.State);
            Assert.DoesNotContain(_balance.ReceivedCommands, c => c.StartsWith("RM49 1"));
        }

        [Fact]
        public async Task PowderTestPrimesTheNewHeadThenDosesTenTimesAndPassesEveryCheck()
        {
            _balance.Handle("XM0057 0 1 S QA075-P");
            var activity = (PowderTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.PowderTestActivity");
            // Through its screen: Next through the steps to the result, then Finish.
            var screen = ViewModel<PowderTestActivityViewModel>(activity);
            await WaitForAsync(() => screen.State == PowderTestState.InPreparationState, "preparation");

            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == PowderTestState.EnterPowderTestData && screen.ProceedCommand.CanExecute(), "data entry");
            Assert.Equal(250, screen.Activity.RemainingDosages);
            Assert.Equal(10, screen.Activity.PowderTestRepeats);

            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == PowderTestState.ReadyToFinish && screen.ProceedCommand.CanExecute(), "dosed", 60);

            // A new head (none taken of 250) is primed by its first dose ("P 1"), which is not counted; 50 mg read 0.2 % high.
            Assert.Equal(PowderTestState.ReadyToFinish, activity.State);
            Assert.Equal(11, _balance.ReceivedCommands.Count(c => c.StartsWith("XM0059")));
            Assert.Equal(new[] { "P 1" }.Concat(Enumerable.Range(1, 10).Select(i => i.ToString())), activity.PowderTestDosages.Select(d => d.DosageIndexString));
            Assert.All(activity.PowderTestDosages, d => Assert.Equal(0.0001m, d.Deviation.Gram));
            Assert.Equal(0.0501m, activity.Average.Gram);
            Assert.Equal(new[] { "0", "3", "I", "11" }, _balance.GetTable("XM0057").Single(r => r[1] == "3"));
            Assert.Equal(6, activity.PowderTestResults.Count);
            Assert.DoesNotContain(activity.PowderTestResults, r => r.HasError);
            Assert.Equal(ExecutorResult.Passed, activity.Result);

            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(PowderTestState.Finished, activity.State);
            Assert.Contains("PRIRONOR.Lars3.Balance.DaVinci.Quantos.PowderTestActivity", _h.LastRecord);
        }

        [Fact]
        public async Task PowderTestFailsWithoutARecordWhenTheDevicesCannotBeHomedAfterDosing()
        {
            _balance.Handle("XM0057 0 1 S QA075-P");
            // The sample changer refuses every move (XM0055 answers "I"), so homing after the doses fails.
            _balance.Settings.TerminalFaults.Add("XM0055");
            var activity = (PowderTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.PowderTestActivity");
            var screen = ViewModel<PowderTestActivityViewModel>(activity);
            var records = (PRIRONOR.Lars3.Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>();
            await WaitForAsync(() => screen.State == PowderTestState.InPreparationState, "preparation");
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.State == PowderTestState.EnterPowderTestData && screen.ProceedCommand.CanExecute(), "data entry");
            var before = records.LastRecordFile;

            screen.ProceedCommand.Execute();
            await WaitForAsync(() => screen.ProceedCommand.CanExecute() && (screen.State == PowderTestState.ErrorState || screen.State == PowderTestState.ReadyToFinish), "dosed", 60);

            Assert.Equal(PowderTestState.ErrorState, activity.State);
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);
            Assert.Equal(before, records.LastRecordFile);
        }

        [Fact]
        public async Task PowderTestWithFewerThanTenDosesLeftLimitsTheRepeatsToThem()
        {
            _balance.Handle("XM0057 0 1 S QA075-P");
            _balance.Handle("XM0057 0 3 I 245");
            var activity = (PowderTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.DaVinci.Quantos.PowderTestActivity");
            await WaitForAsync(() => activity.State == PowderTestState.InPreparationState, "preparation");

            await activity.Proceed();

            Assert.Equal(PowderTestState.InDosagesLess10State, activity.State);
            Assert.Equal(5, activity.PowderTestRepeats);
            // The head is still usable: it is locked and the lift goes to its safe position for the doses.
            Assert.Equal("XM0052 1", _balance.ReceivedCommands.Last(c => c.StartsWith("XM0052")));
            Assert.Contains("XM0058 2", _balance.ReceivedCommands);
            Assert.Throws<ArgumentException>(() => activity.PowderTestRepeats = 6);
            Assert.Throws<ArgumentException>(() => activity.PowderTestTolerance = 50m);
            // A refused entry leaves the value the test runs with unchanged.
            Assert.Equal(5, activity.PowderTestRepeats);
            Assert.Equal(1.0m, activity.PowderTestTolerance);
            await activity.Proceed();
            Assert.Equal(PowderTestState.EnterPowderTestData, activity.State);
        }
    }
}
