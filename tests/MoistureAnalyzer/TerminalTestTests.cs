using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest;
using PRIRONOR.Lars3.Style.Controls;
using SicsBalance;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;
using Text = PRIRONOR.Lars3.Balance.Properties.Text;

namespace PRIRONOR.Lars3.Tests.MoistureAnalyzer
{
    /// <summary>
    /// The terminal test of the HX line (part 026): one XU command per test on the simulated
    /// analyzer, which knows the backlight (XU0016) and buzzer (XU0017) tests and not the touch
    /// adjustment (XU0018).
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class TerminalTestTests : MoistureAnalyzerFixture
    {
        private const string Activity = Ns + "TerminalTest.TerminalTestActivity";

        public TerminalTestTests() : base("HX204")
        {
        }

        protected override void Configure(SimulatedBalanceSettings settings)
        {
            settings.FactorySettings["XU0016"] = new string[0];
            settings.FactorySettings["XU0017"] = new string[0];
        }

        [Fact]
        public async Task PassedBacklightAndFailedBuzzerFinishAsFailedWithTheirRecord()
        {
            Analyzer.Settings.TerminalFaults.Add("XU0017");
            var activity = (TerminalTestActivity)await H.RunActivityAsync(Activity);
            // Through its screen: a test run from the list, then another, then Finish.
            var screen = ViewModel<TerminalTestActivityViewModel>(activity);
            Assert.Equal(new[] { TestType.TouchAdjustment, TestType.BuzzerTest, TestType.ScreenTest, TestType.BacklightTest, TestType.MassStorageDevice }, screen.Items.Select(i => i.Type));
            Assert.Equal(ActivityState.Initialized, screen.State);

            screen.RunTestCommand.Execute(screen.Items[3]);
            await WaitForAsync(() => screen.State == ActivityState.ReadyToFinish, "backlight");
            Assert.Equal(ItemStatus.Pass, screen.Items[3].Status);
            // A completed test leaves the next one, and the finish, to the user.
            screen.RunTestCommand.Execute(screen.Items[1]);
            await WaitForAsync(() => screen.Items[1].Status == ItemStatus.Fail && screen.FinishCommand.CanExecute(), "buzzer");
            Assert.Contains("XU0017", Analyzer.ReceivedCommands);

            screen.FinishCommand.Execute();
            await H.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Contains(Text.ChecklistResultPass, H.LastRecord);
            Assert.Contains(Text.ChecklistResultFail, H.LastRecord);
        }

        [Fact]
        public async Task UnsupportedTestLeavesTheItemNotRunAndFinishRecordsNoResult()
        {
            var activity = (TerminalTestActivity)await H.RunActivityAsync(Activity);

            await activity.RunTest(activity.Items[0]);
            Assert.Equal(ActivityState.TestNotSupported, activity.State);
            Assert.Equal(ItemStatus.NotRun, activity.Items[0].Status);
            Assert.Contains("XU0018", Analyzer.ReceivedCommands);

            activity.Finish();
            await H.WaitIdleAsync();
            Assert.Equal(ExecutorResult.NotAvailable, activity.Result);
            Assert.Contains("MoistureAnalyzer:MassStorageDevice", H.LastRecord);
        }
    }
}
