using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment;
using PRIRONOR.Lars3.Balance.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.MarcoPolo;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.FirmwareUpdate;
using PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest;
using PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.DSM.Arm.V1;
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
    [Collection(SicsBalanceCollection.Name)]
    public class JunoTests : SicsBalanceTestBase
    {
        private const string Model = "JMX204";
        public override async Task InitializeAsync()
        {
            var settings = new SimulatedBalanceSettings { Model = Model };
            // XM0071 counters: kind, index, value (1 = load since the last service, 4 = active users).
            settings.FactoryTables.Add(new IndexedSetting("XM0071", 2, new[] { "1", "0", "1234" }, new[] { "4", "0", "3" }));
            // The terminal knows the brightness (XU0016) and status light (XU0014) tests, the status
            // light is faulty; the others are not known to this balance.
            settings.FactorySettings.Add("XU0016", new string[0]);
            settings.FactorySettings.Add("XU0014", new string[0]);
            settings.TerminalFaults.Add("XU0014");
            // I26: the operating mode of a MarcoPolo balance (0 = weighing).
            settings.FactorySettings.Add("I26", new[] { "0" });
            Serve(settings);
            _balance.Handle("XM0021 0 \"MT_Classic_Touch\" \"3.30\"");
            _balance.Handle("XM1004 1 \"Method A\" \"1s, 0.5%\"");
            _h = new ProgramHarness();
            AddBalance(new ConfigurationWeighing
            {
                Sensitivity = new ConfigurationSensitivity { ReferenceWeight = 100m, Tolerance = 0.0005m, WeightClass = "E2" }
            });
            await _h.StartAsync();
            await ConnectAsync();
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
        public async Task HomeReadsTheLftKeyPressesWithXp0323WhereTheBalanceDoesNotKnowI33()
        {
            _balance.Handle("XP0323 57");
            var home = Assert.IsType<HomeActivity>(await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivity"));
            var state = Assert.IsType<JunoBalanceState>(home.MarcoPoloBalanceState);
            await state.UpdateState(CancellationToken.None);
            var viewModel = new PRIRONOR.Lars3.Balance.MarcoPolo.Juno.HomeActivityViewModel(home, _h.Core, _h.Resolve<IMediaManager>());

            // I33 is not known to this balance (ES): the counter comes from XP0323.
            Assert.Contains("I33", _balance.ReceivedCommands);
            Assert.Equal("57", viewModel.LftKeyPressed);
        }

        [Fact]
        public async Task TerminalTestPassesTheBrightnessTestAndFinishesFailedByTheStatusLight()
        {
            var activity = (TerminalTestActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest.TerminalTestActivity");
            // Through its screen: tests run from the list, Repeat, Finish.
            var screen = ViewModel<TerminalTestActivityViewModel>(activity);
            // An MX balance has the status light test.
            Assert.Equal(new[] { TestType.BrightnessTest, TestType.TouchAndDisplayTest, TestType.SoundTest, TestType.StatusLightTest }, screen.Items.Select(i => i.Type));
            async Task Run(int item, Func<bool> done)
            {
                screen.RunTestCommand.Execute(screen.Items[item]);
                await WaitForAsync(() => done() && screen.FinishCommand.CanExecute(), screen.Items[item].Type.ToString());
            }

            await Run(1, () => screen.State == ActivityState.TestNotSupported);
            Assert.Equal(ItemStatus.NotStarted, screen.Items[1].Status);
            await Run(0, () => screen.Items[0].Status == ItemStatus.Passed);
            Assert.Equal(ActivityState.ReadyToFinish, screen.State);
            // Repeat records the statuses so far, then the tests can run again.
            screen.RepeatCommand.Execute();
            Assert.Contains(PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultPass, _h.LastRecord);
            Assert.False(activity.HasUnsavedData);

            await Run(0, () => screen.Items[0].Status == ItemStatus.Passed);
            await Run(3, () => screen.Items[3].Status == ItemStatus.Failed);
            Assert.Contains("XU0014", _balance.ReceivedCommands);
            screen.FinishCommand.Execute();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.Contains(PRIRONOR.Lars3.Balance.Properties.Text.ChecklistResultFail, _h.LastRecord);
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
            Assert.Equal(new[] { "1", "Method A", "1sd, 0.5%" }, _balance.GetTable("XM1004").Single());
            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Contains("Balance:LoadMinWeighData", _h.LastRecord);
        }

        [Fact]
        public async Task LoadMinWeighRefusesASoftwareBefore320()
        {
            _balance.Handle("XM0021 0 \"MT_Classic_Touch\" \"3.10\"");
            var activity = (LoadMinWeighActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh.LoadMinWeighActivity");
            Assert.Equal(LoadMinWeighState.HandleWrongSoftwareVersion, activity.State);
            Assert.DoesNotContain("XM1004", _balance.ReceivedCommands);
            await activity.Proceed();
            await _h.WaitIdleAsync();
            Assert.Equal(LoadMinWeighState.Finished, activity.State);
        }

        /// <summary>
        /// A method on the balance whose name is longer than 20 characters or whose tolerance has
        /// more than two decimals cannot be loaded: the screen says so instead of offering defaults.
        /// </summary>
        [Theory]
        [InlineData("\"Method name of 21 chr\" \"1s, 0.5%\"")]
        [InlineData("\"Method A\" \"1s, 0.125%\"")]
        public async Task LoadMinWeighTellsOfAMethodItCannotLoad(string method)
        {
            _balance.Handle("XM1004 1 " + method);
            var activity = (LoadMinWeighActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh.LoadMinWeighActivity");
            var screen = ViewModel<LoadMinWeighActivityViewModel>(activity);

            Assert.False(screen.IsEditViewVisible);
            Assert.Equal(PRIRONOR.Lars3.Balance.Properties.Text.LoadMinWeighDataNotSuported, screen.Instruction.Text);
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
            var screen = ViewModel<HooverActivityViewModel>(activity);
            Assert.Equal(HooverActivityState.NoErrors, screen.State);
            Assert.True(screen.StartCommand.CanExecute());
            Assert.Equal(Model, screen.Settings.BalanceName);
            Assert.Equal(_balance.Settings.SerialNumber, activity.Settings.SerialNumber);
            Assert.DoesNotContain(HooverMode.MenuUpDown, activity.Settings.HooverModeList);
            Assert.True(activity.Settings.SamplesPerSecond > 0);
        }

        [Fact]
        public async Task ResearchHooverReadsTheBalanceAndItsHooverParameters()
        {
            var activity = (RdHooverActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.MarcoPolo.Juno.Diagnostics.Hoover.RdHooverActivity");
            var screen = ViewModel<RdHooverActivityViewModel>(activity);
            Assert.Equal(HooverActivityState.Idle, screen.State);
            Assert.Equal(Model, screen.Settings.BalanceName);
            Assert.DoesNotContain(HooverMode.Standard, screen.Settings.HooverModeList);
            Assert.True(_h.Resolve<IHooverCore>().RAndDHooverMode);

            // Through its screen: 1 s on the pan, 1 s off, once; Start records, Reset ends the run.
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hoover-" + Guid.NewGuid().ToString("N"));
            screen.Settings.HooverModeValue = HooverMode.WeightDriftOnPan;
            screen.Settings.WeightOnPanTime = 1;
            screen.Settings.WeightOffPanTime = 1;
            screen.Settings.Repetitions = 1;
            screen.Settings.DataFolder = folder;
            screen.StartCommand.Execute();
            await WaitForAsync(() => screen.ResetCommand.CanExecute(), "recorded", 60);
            Assert.Contains("XM0002 7", _balance.ReceivedCommands);
            Assert.Single(System.IO.Directory.GetFiles(folder));
            screen.ResetCommand.Execute();
            await WaitForAsync(() => screen.StartCommand.CanExecute(), "run ended");
            System.IO.Directory.Delete(folder, true);
        }
        [Fact]
        public async Task StandardAdjustmentRunsTheMarcoPoloAdjustmentInServiceMode()
        {
            var adjustment = (StandardAdjustmentActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Adjustment.Standard.StandardAdjustment.StandardAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(adjustment);
            var run = adjustment.StartAsync();
            await WaitForAsync(() => adjustment.State == StandardAdjustmentState.ReadyToFinish, null, 30);

            Assert.Equal(ExecutorResult.Passed, adjustment.Result);
            // A MarcoPolo balance is switched with XP0600 (0 for every mode but calibration).
            Assert.Contains("XP0600 0", _balance.ReceivedCommands);
            Assert.Contains("XP0603 100", _balance.ReceivedCommands);
            adjustment.Finish();
            await run;
            Assert.Contains("StandardAdjustmentActivity", _h.LastRecord);
        }
        [Fact]
        public async Task SettingsReportListsTheJunoWeighingProfiles()
        {
            _h.User.Grant(ServiceTools.ParameterSettingsReport, "ApplicationSettings/Application/View1/ServiceDocument111");
            // A Juno balance holds three weighing profiles (XM1110) with their calibration data (XM1111).
            for (var i = 2; i <= 3; i++)
            {
                _balance.Handle("XM1110 " + i + " \"Profile " + i + "\" 0 0 0 2 1 0");
                _balance.Handle("XM1111 " + i + " \"\" 01.01.2000 01.01.2000 0 0");
            }
            var activity = (WeighingSettingsReportActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Report.SettingsReport.WeighingSettingsReportActivity");
            Assert.Equal(BalanceSettingsReportState.EditModeNew, activity.State);
            var profile = activity.Report.Groups.Single(g => g.Key == "WeighingProfile1");
            Assert.Contains(profile.Items, i => i.Key == "Profiletype");
        }
    }
}
