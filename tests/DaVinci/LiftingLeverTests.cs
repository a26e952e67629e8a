using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.DaVinci
{
    /// <summary>
    /// The MCP lifting lever test (part 006) through the program: the core loads the DaVinci device
    /// info and connects to a simulated balance whose sample changer (XM0055) the test moves.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class LiftingLeverTests : SicsBalanceTestBase
    {
        private const string Model = "DaVinci";
        private const string Activity = "PRIRONOR.Lars3.Balance.DaVinci.MCP.Test.LiftingLever.LiftingLeverTestActivity";

        /// <summary>A balance with a sample changer at position 5, or (false) one that knows no XM0055.</summary>
        private Task StartAsync(bool withChanger = true)
        {
            var settings = new SimulatedBalanceSettings { Model = Model };
            if (withChanger)
                settings.FactorySettings["XM0055"] = new[] { "5" };
            return StartConnectedAsync(settings);
        }

        [Fact]
        public async Task LiftingLeverTestMovesTheChangerThroughItsStepsAndRecordsThePassedResult()
        {
            await StartAsync();
            var activity = (LiftingLeverTestActivity)await _h.RunActivityAsync(Activity);
            // Once shown, the changer goes to position 0 and the test waits for the cover.
            await WaitForAsync(() => _balance.GetSetting("XM0055")[0] == "0" && activity.LiftingLeverState == LiftingLeverState.RemoveCover, "changer at 0");
            // Through its screen, as the user steps through it: each step moves the changer.
            var screen = ViewModel<LiftingLeverTestActivityViewModel>(activity);
            var states = new List<LiftingLeverState>();
            screen.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(screen.LiftingLeverState)) states.Add(screen.LiftingLeverState); };
            async Task Step(Prism.Commands.DelegateCommand command, LiftingLeverState expected)
            {
                var moves = states.Count(s => s == LiftingLeverState.Running);
                Assert.True(command.CanExecute());
                command.Execute();
                await WaitForAsync(() => states.Count(s => s == LiftingLeverState.Running) > moves && screen.LiftingLeverState == expected, expected.ToString());
            }

            await Step(screen.ProceedCommand, LiftingLeverState.TestLiftingLeverPipettingPos);
            // The step is shown, then Running while the changer moves, then the step again.
            Assert.Equal(new[] { LiftingLeverState.TestLiftingLeverPipettingPos, LiftingLeverState.Running, LiftingLeverState.TestLiftingLeverPipettingPos }, states);
            await Step(screen.ProceedCommand, LiftingLeverState.TestLiftingLeverWeighingPos);
            await Step(screen.ProceedBackCommand, LiftingLeverState.TestLiftingLeverPipettingPos);
            await Step(screen.ProceedCommand, LiftingLeverState.TestLiftingLeverWeighingPos);

            // The manual moves: to 12, then to the next one, read from the changer.
            await Step(screen.MoveToPosTwelveCommand, LiftingLeverState.TestLiftingLeverWeighingPos);
            await Step(screen.MoveToNextPosCommand, LiftingLeverState.TestLiftingLeverWeighingPos);
            Assert.Equal(new[] { "13" }, _balance.GetSetting("XM0055"));

            screen.ProceedCommand.Execute();
            Assert.Equal(LiftingLeverState.MountCover, screen.LiftingLeverState);
            // Finish waits for the result.
            Assert.False(screen.ProceedCommand.CanExecute());
            screen.Checklist.Single().Options.Single(o => o.RelatedResult == ExecutorResult.Passed).IsChecked = true;
            screen.ProceedCommand.Execute();
            await CompletedAsync(activity);

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(new[] { "0" }, _balance.GetSetting("XM0055"));
            Assert.Contains("DaVinci:LiftingLeverTestResultIs", _h.LastRecord);
        }

        [Fact]
        public async Task ChangerThatCannotMoveShowsTheErrorAndProceedCloses()
        {
            await StartAsync(false);
            var activity = (LiftingLeverTestActivity)await _h.RunActivityAsync(Activity);
            await WaitForAsync(() => activity.LiftingLeverState == LiftingLeverState.Error, "error shown");
            Assert.False(string.IsNullOrEmpty(activity.DeviceMessage));

            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.NotSame(activity, _h.Executor.CurrentActivity);
        }

        [Fact]
        public async Task LiftingLeverTestIsRefusedWithoutConnection()
        {
            await StartAsync();
            await _h.Core.DisconnectAsync(CancellationToken.None);

            await Assert.ThrowsAsync<ConnectionRequiredException>(() => _h.RunActivityAsync(Activity));
            Assert.Equal(1, _h.ConnectionRequests);
            Assert.DoesNotContain(_balance.ReceivedCommands, c => c.StartsWith("XM0055"));
        }
    }
}
