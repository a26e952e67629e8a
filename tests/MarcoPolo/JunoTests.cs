using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.MarcoPolo;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest;
using PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;
using HomeActivity = PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivity;

namespace PRIRONOR.Lars3.Tests.MarcoPolo
{
    /// <summary>
    /// The MarcoPolo Juno jobs (part 025) through the program: the core loads the Juno device info
    /// and connects over the LAN SICS connector to a simulated balance with a Juno terminal.
    /// </summary>
    public class JunoTests : IAsyncLifetime
    {
        private const string Model = "Juno-Test";
        private ProgramHarness _h;
        private SimulatedBalance _balance;
        private SicsBalanceServer _server;

        public async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = Model };
            // XM0071 counters: kind, index, value (1 = load since the last service, 4 = active users).
            settings.FactoryTables.Add(new IndexedSetting("XM0071", 2, new[] { "1", "0", "1234" }, new[] { "4", "0", "3" }));
            // The terminal's brightness test (XU0016) passes; the others are not known to this balance.
            settings.FactorySettings.Add("XU0016", new string[0]);
            // I26: the operating mode of a MarcoPolo balance (0 = weighing).
            settings.FactorySettings.Add("I26", new[] { "0" });
            _balance = new SimulatedBalance(settings);
            _balance.Handle("XM0021 0 \"MT_Classic_Touch\" \"3.30\"");
            _balance.Handle("XM1004 1 \"Method A\" \"1s, 0.5%\"");
            _server = new SicsBalanceServer(_balance);
            _server.Start();
            // The shipped Juno device info names no model yet: the test gives it one.
            var xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Extension", "Device", "Juno.xml"))
                .Replace("<DeviceInfo Name=\"Juno\">", "<DeviceInfo Name=\"Juno\"><Model Name=\"" + Model + "\" />");
            _h = new ProgramHarness(null, xml);
            _h.AddDevice(Model, settings.SerialNumber, "Balance");
            await _h.StartAsync();
            var connector = _h.Core.Connectors.OfType<LanSicsConnector>().Single();
            var lan = (LanSicsConfiguration)connector.Configuration;
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, connector);
            await _h.WaitIdleAsync();
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server.Dispose();
            _h.Dispose();
        }

        [Fact]
        public async Task HomeReadsTheJunoCounters()
        {
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            var home = Assert.IsType<HomeActivity>(await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivity"));
            var state = Assert.IsType<JunoBalanceState>(home.MarcoPoloBalanceState);
            await state.UpdateState(CancellationToken.None);
            var viewModel = new PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivityViewModel(home, _h.Core, _h.Resolve<IMediaManager>());
            Assert.Equal("1234", viewModel.TotalLoadSinceLastService);
            Assert.Equal("3", viewModel.NumberOfDifferentUsersLoggedIn);
            Assert.Contains("XM0071", _balance.ReceivedCommands);
        }

        [Fact]
        public async Task TerminalTestPassesTheBrightnessTestAndRecordsIt()
        {
            var activity = (TerminalTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest.TerminalTestActivity");
            Assert.Equal(new[] { TestType.BrightnessTest, TestType.TouchAndDisplayTest, TestType.SoundTest }, activity.Items.Select(i => i.Type));

            await activity.RunTest(activity.Items[1]);
            Assert.Equal(ActivityState.TestNotSupported, activity.State);
            Assert.Equal(ItemStatus.NotStarted, activity.Items[1].Status);

            await activity.RunTest(activity.Items[0]);
            Assert.Equal(ItemStatus.Passed, activity.Items[0].Status);
            Assert.Contains("XU0016", _balance.ReceivedCommands);
            Assert.True(activity.HasUnsavedData);
        }

        [Fact]
        public async Task LoadMinWeighReadsTheMethodAndWritesTheNewValues()
        {
            var activity = (LoadMinWeighActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh.LoadMinWeighActivity");
            Assert.Equal(LoadMinWeighState.EnterMinWeighValues, activity.State);
            Assert.Equal("Method A", activity.MethodName);
            Assert.Equal(ExpansionFactor.k1s, activity.SelectedExpansionFactor);
            Assert.Equal(0.5m, activity.WeighingTolerance);
            Assert.Equal(0.082m, activity.SmallestNetWeight);

            activity.SmallestNetWeight = 0.05m;
            Assert.True(activity.HasUnsavedData);
            await activity.Proceed();
            Assert.Equal(LoadMinWeighState.ReadyToFinish, activity.State);
            Assert.Equal(new[] { "1", "1", "0", "0.05" }, _balance.GetTable("XM1005").Single());
            Assert.Equal("Method A", _balance.GetTable("XM1004").Single()[1]);
            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("Balance:LoadMinWeighData", _h.LastRecord);
        }

        [Fact]
        public async Task FirmwareUpdateCopiesTheSelectedPackageOnce()
        {
            var archive = _h.Resolve<PRIRONOR.Lars3.FirmwareUpdate.IFirmwareArchive>();
            await archive.InitializeAsync(null, CancellationToken.None);
            var package = Directory.CreateDirectory(Path.Combine(archive.ArchiveDirectory, "Juno-3.30")).FullName;
            File.WriteAllText(Path.Combine(package, "version.xml"), "<Firmware>\n <Name>Juno</Name>\n <Version>3.30</Version>\n <ReleaseDate>2024-05-01T00:00:00</ReleaseDate>\n <Remarks>-</Remarks>\n <HwId>J1</HwId>\n</Firmware>");
            File.WriteAllText(Path.Combine(package, "DFUUTIL.ini"), "[DFU]");
            File.WriteAllText(Path.Combine(package, "juno.mot"), "S0");
            var target = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "juno-stick-" + Guid.NewGuid().ToString("N"))).FullName;

            var activity = (FirmwareUpdateActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate.FirmwareUpdateActivity");
            Assert.Equal(FirmwareUpdateState.WaitFirmwareSelectionState, activity.ActFirmwareUpdateState);
            Assert.Throws<ArgumentException>(() => activity.TargetPathName = Path.Combine(target, "missing"));
            activity.TargetPathName = target;
            activity.SelectedFirmware = Assert.Single(activity.Firmwares);
            Assert.Equal(FirmwareUpdateState.FirmWareSelectedState, activity.ActFirmwareUpdateState);
            await activity.Proceed();
            Assert.Equal(FirmwareUpdateState.FirmwareDownloadDoneState, activity.ActFirmwareUpdateState);
            Assert.True(File.Exists(Path.Combine(target, "Juno-3.30", "version.xml")));
            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, activity.Result);

            // A second copy into the same place is refused.
            activity = (FirmwareUpdateActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate.FirmwareUpdateActivity");
            activity.TargetPathName = target;
            activity.SelectedFirmware = activity.Firmwares.Single();
            await activity.Proceed();
            Assert.Equal(FirmwareUpdateState.FileAlreadyExistState, activity.ActFirmwareUpdateState);
            Directory.Delete(target, true);
            Directory.Delete(package, true);
        }
        [Fact]
        public async Task HooverReadsTheBalanceAndItsHooverParameters()
        {
            var activity = (HooverActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover.HooverActivity");
            Assert.Equal(HooverActivityState.NoErrors, activity.State);
            Assert.Equal(Model, activity.Settings.BalanceName);
            Assert.Equal(_balance.Settings.SerialNumber, activity.Settings.SerialNumber);
            Assert.DoesNotContain(HooverMode.MenuUpDown, activity.Settings.HooverModeList);
            Assert.True(activity.Settings.SamplesPerSecond > 0);
        }

        [Fact]
        public async Task ResearchHooverReadsTheBalanceAndItsHooverParameters()
        {
            var activity = (RdHooverActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover.RdHooverActivity");
            Assert.Equal(HooverActivityState.Idle, activity.State);
            Assert.Equal(Model, activity.Settings.BalanceName);
            Assert.DoesNotContain(HooverMode.Standard, activity.Settings.HooverModeList);
            Assert.True(_h.Resolve<IHooverCore>().RAndDHooverMode);
        }
    }
}
