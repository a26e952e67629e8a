using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.Internal;
using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// Framework classes under balance jobs (003 countdown, 014 view model base): a simulated
    /// balance connected over the LAN SICS connector, each job started by name and its screen
    /// found as the shell finds it.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class BalanceScreenTests : SicsBalanceTestBase
    {
        [Fact]
        public async Task RepeatabilitySeriesTakesEachWeightWhenItsStabilizationTimeIsUp()
        {
            await StartConnectedAsync(new SimulatedBalanceSettings(), Specifications());
            var test = (InternalRepeatabilitySeriesBaseTestActivity)await _h.RunActivityAsync(typeof(InternalRepeatabilitySeriesBaseTestActivity).FullName);
            await ProgramHarness.ActivatedAsync(test);
            var screen = ViewModel<InternalRepeatabilitySeriesBaseTestActivityViewModel>(test);
            // Fixed value release: each weight is taken once its stabilization time (1 s) has counted down.
            screen.Settings.ValueRelease = EValueRelease.Fixed;
            screen.Settings.StabilizationTime = 1;
            screen.ProceedCommand.Execute();
            await WaitForAsync(() => test.State == RepeatabilityState.AwaitingPanEmptyConfirmation, "empty pan");
            screen.ProceedCommand.Execute();
            var countdown = new System.Collections.Generic.List<int>();
            screen.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(screen.StabilizationTimeCounter)) countdown.Add(screen.StabilizationTimeCounter); };
            await WaitForAsync(() => test.State == RepeatabilityState.ReadyToFinish, "series", 60);

            Assert.Equal(3, test.RepeatTestResult.NumberOfTestMeasurementsFinished);
            Assert.Equal(ExecutorResult.Passed, screen.Result);
            // The screen shows the countdown of the stabilization time.
            Assert.Contains(1, countdown);
            screen.ProceedCommand.Execute();
            await CompletedAsync(test);
        }

        [Fact]
        public async Task TypeDataScreenSearchesByTheTypeDataNumberChosen()
        {
            await StartConnectedAsync(new SimulatedBalanceSettings { Model = "WKC", SerialNumber = "B0200WKC" }, Specifications());
            var typeData = (TypeDataBaseActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.OemBalances.TypeData.TypeDataActivity");
            var screen = Assert.IsAssignableFrom<TypeDataBaseActivityViewModel>(new ViewModelLocator(_h.Core).ResolveViewModel(typeData));
            Assert.Equal(SearchType.SearchByTypeName, screen.SelectedSearchType);

            screen.SelectedSearchType = SearchType.SearchByTDNR;
            screen.SearchText = "1.2.3.4.5";

            Assert.Equal(SearchType.SearchByTDNR, typeData.SelectedSearchType);
            Assert.Equal("1.2.3.4.5", typeData.SearchText);
            Assert.False(screen.HasErrors);
        }
    }
}
