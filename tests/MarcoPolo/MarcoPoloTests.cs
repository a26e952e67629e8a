using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance;
using PRIRONOR.Lars3.Balance.Properties;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.BaseClasses.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Workflow;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.MarcoPolo
{
    /// <summary>
    /// The MarcoPolo LA and LE balances (part 025) through the program: the core loads their device
    /// infos and connects over the LAN SICS connector to a simulated balance of the model.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class MarcoPoloTests : SicsBalanceTestBase
    {
        public override async Task InitializeAsync()
        {
            _h = new ProgramHarness();
            await _h.StartAsync();
        }

        private async Task ConnectAsync(string model)
        {
            var settings = new SimulatedBalanceSettings { Model = model };
            settings.FactorySettings.Add("I26", new[] { "0" });
            Serve(settings);
            AddBalance();
            await ConnectAsync();
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
        }

        [Fact]
        public async Task LaMaintenanceOffersTheExternalUserAdjustmentOfTheBalanceProcedures()
        {
            await ConnectAsync("LA204");
            var factory = Assert.IsType<PRIRONOR.Lars3.Balance.MarcoPolo.LA.Workflow.TestChapterFactory>(_h.Resolve<ITestChapterBaseFactory>());
            var chapter = new Chapter();
            var item = Assert.IsType<ActivityWorkflowItem>(factory.GetExternalUserSensitivityAdjustmentWorkflowItem(chapter, true));
            Assert.Equal(typeof(ExternalUserSensitivityAdjustmentActivity), item.ActivityType);
            Assert.True(item.IsMandatory);
            Assert.NotEmpty(factory.CreateTestChapter(TestChapterType.QuickTest).Items);
            Assert.IsType<PRIRONOR.Lars3.Balance.MarcoPolo.HomeActivity>(await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.HomeActivity"));
            var maintenance = (MaintenanceExecutable)await _h.RunExecutableAsync("PRIRONOR.Lars3.Balance.BaseClasses.Workflow.Maintenance.MaintenanceExecutable");
            Assert.Contains(Text.AsFoundTestWorkflowTitle, maintenance.UpcomingChapters);
        }

        [Fact]
        public async Task LeHomeReadsTheBalanceState()
        {
            await ConnectAsync("LE204");
            var home = Assert.IsType<PRIRONOR.Lars3.Balance.MarcoPolo.LE.HomeActivity>(await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.LE.HomeActivity"));
            await home.MarcoPoloBalanceState.UpdateState(CancellationToken.None);
            Assert.Equal("LE204", home.MarcoPoloBalanceState.ModelDesignation);
            Assert.Equal(_balance.Settings.SerialNumber, home.MarcoPoloBalanceState.SerialNumber);
            Assert.Contains("I26", _balance.ReceivedCommands);
        }
    }
}
