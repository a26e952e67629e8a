using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.LoadCellData;
using PRIRONOR.Lars3.Balance.History;
using PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory;
using PRIRONOR.Lars3.Balance.TigrisBalances.LoadCellData;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Tigris
{
    /// <summary>
    /// The Tigris load cell data and history jobs (part 008) through the program, connected over
    /// the LAN SICS connector to a simulated modular balance.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class LoadCellDataAndHistoryTests : TigrisTestBase
    {
        private const string T = "PRIRONOR.Lars3.Balance.TigrisBalances.";

        [Theory]
        [InlineData("Tigris", "XP205/A", "LoadCellData.LoadCellDataActivity")]
        [InlineData("X_Precision", "XP203S", "LoadCellData.XP.LoadCellDataActivity")]
        public async Task LoadCellDataChecksTheBalanceReadsItsCellIdAndLoadsTheFile(string family, string model, string job)
        {
            await ConnectAsync(family, model);
            var activity = (LoadCellDataBaseTigrisActivity)await _h.RunActivityAsync(T + job);
            // The data menu titles the job as the load cell data.
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.LoadCellData, _h.Resolve<IActivityFactory>().GetActivityDisplayName(activity.GetType()));
            await WaitForAsync(() => activity.State != LoadCellDataState.Downloading && activity.IsDataModificationAllowed);
            Assert.Equal(LoadCellDataState.Ready, activity.State);
            Assert.True(activity.IsDataModificationAllowed);
            Assert.Equal("LC-778899", activity.ActCellId);
            // The approved balance is checked before its cell id is read, the XP one after activation.
            var commands = _balance.ReceivedCommands.ToList();
            Assert.Equal(job.Contains(".XP."), commands.LastIndexOf("XP0361") < commands.LastIndexOf("XU0000 2"));

            var file = Path.GetTempFileName();
            var content = "<data><context>LoadCell</context><key>LC-112233</key><parameters>XP0361 \"LC-112233\"\nM01 1</parameters></data>";
            File.WriteAllText(file, _h.Resolve<IArmService>().Encrypt(content) + Environment.NewLine);
            activity.FileName = file;
            activity.Proceed();
            Assert.Equal(LoadCellDataState.Loading, activity.State);
            activity.Proceed();
            await WaitForAsync(() => activity.State != LoadCellDataState.Loading, "load");
            await _h.WaitIdleAsync();
            File.Delete(file);

            Assert.Equal(LoadCellDataState.Success, activity.State);
            Assert.Equal(new[] { "LC-112233" }, _balance.GetSetting("XP0361"));
            Assert.Contains(T + job, _h.LastRecord);
        }

        [Fact]
        public async Task ChangeHistoryListsTheSettingsChangedWithTheirUser()
        {
            await ConnectAsync("Tigris", "XP205/A");
            await _h.Resolve<ITextCommandManager>().LoadCommandListAsync(new List<string> { "XM1013 \"Ann Smith\"", "M01 1" }, CancellationToken.None);
            var activity = (PRIRONOR.Lars3.Balance.TigrisBalances.Histories.ChangeHistory.ChangeHistoryActivity)await _h.RunActivityAsync(T + "Histories.ChangeHistory.ChangeHistoryActivity");
            await activity.Start();

            Assert.Equal(ChangeHistoryState.UpToDate, activity.State);
            var items = activity.HistoryItems.Cast<ChangeHistoryItem>().ToList();
            Assert.Equal(new[] { "XM1013", "M01" }, items.Select(i => i.Name));
            Assert.All(items, i => Assert.Equal("Ann Smith", i.UserName));
            Assert.All(items, i => Assert.Equal("SICS", i.UserId));
            Assert.All(items, i => Assert.InRange(i.Timestamp, DateTime.Now.AddMinutes(-1), DateTime.Now.AddSeconds(1)));
        }

        [Fact]
        public async Task FirmwareHistoryListsTheFirmwareOfEachComponent()
        {
            await ConnectAsync("Tigris", "XP205/A", Xp205Parts);
            var activity = (PRIRONOR.Lars3.Balance.TigrisBalances.Histories.FirmwareHistory.FirmwareHistoryActivity)await _h.RunActivityAsync(T + "Histories.FirmwareHistory.FirmwareHistoryActivity");

            var items = activity.HistoryItems.Cast<IFirmwareHistoryItem>().ToList();
            Assert.Equal(new[] { "Bridge", "Terminal" }, items.Select(i => i.Name));
            Assert.Equal(new[] { "X205T/A", "PEAT" }, items.Select(i => i.SoftwareId));
            Assert.All(items, i => Assert.Equal(_balance.Settings.SoftwareVersion, i.Version));
            Assert.Empty(_h.Errors);
        }

        [Fact]
        public async Task LoadCellDataOfABalanceThatKeepsItsDataLockedStopsInItsErrorState()
        {
            // The approved balance is checked once the step is shown: it keeps its data locked.
            await ConnectAsync("Tigris", "XP205/A", s => s.RefusesUnlock = true);
            var activity = (LoadCellDataActivity)await _h.RunActivityAsync(T + "LoadCellData.LoadCellDataActivity");
            var e = await Assert.ThrowsAsync<InvalidOperationException>(() => ProgramHarness.ActivatedAsync(activity));

            Assert.IsType<PRIRONOR.Lars3.Sics.CommandFailedException>(e.InnerException);
            Assert.Equal(LoadCellDataState.Error, activity.State);
            Assert.False(activity.IsDataModificationAllowed);
            Assert.Null(activity.ActCellId);
            Assert.Contains("XU0000 2", _balance.ReceivedCommands);
        }
    }
}
