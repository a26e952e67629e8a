using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.FirmwareUpdate;
using PRIRONOR.Lars3.Balance.Home;
using PRIRONOR.Lars3.Balance.Report.SettingsReport;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.FirmwareUpdate;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Tests.Harness;
using SicsBalance;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Balance
{
    /// <summary>
    /// The firmware updates of part 003 (with the SICS updater and archive of 018), the parameter
    /// settings report and the balance start screen's view model, against the simulated XPR205
    /// over LAN.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class FirmwareAndReportTests : SicsBalanceTestBase
    {
        private static readonly string[] FirmwareLines = { "S00600004844521B", "S1130000285F245F2212226A000424290008237C2A", "S9030000FC" };
        public override async Task InitializeAsync()
        {
            Serve();
            _h = new ProgramHarness();
            AddBalance();
            await _h.StartAsync();
        }

        /// <summary>
        /// Firmware folders (version.xml and a .mot file) in the archive of the balances: one for
        /// the hardware of the XPR205 and one for another hardware.
        /// </summary>
        private static void AddFirmwareToArchive()
        {
            foreach (var (name, hardware) in new[] { ("XPR-2.1", "HW-XPR205"), ("XSR-3.0", "HW-XSR105") })
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    @"PelnoTro\DSM\LARS III", "ServiceLibrary", "Firmware", "Balance", name);
                Directory.CreateDirectory(folder);
                File.WriteAllLines(Path.Combine(folder, "xpr.mot"), FirmwareLines);
                File.WriteAllLines(Path.Combine(folder, "version.xml"), new[] { "<Firmware>", "<Name>" + name + " firmware</Name>", "<Version>2.1.0</Version>",
                    "<ReleaseDate>2024-03-01T00:00:00</ReleaseDate>", "<Remarks>Test</Remarks>", "<HwId>" + hardware + "</HwId>", "</Firmware>" });
            }
        }

        [Fact]
        public async Task FirmwareUpdateSendsTheSelectedFirmwareToTheBootMonitor()
        {
            AddFirmwareToArchive();
            await ConnectAsync();
            var activity = (FirmwareUpdateActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.FirmwareUpdate.FirmwareUpdateActivity");
            var viewModel = ViewModel<FirmwareUpdateActivityViewModel>(activity);
            Assert.Equal(FirmwareUpdaterState.NotStarted, activity.State);
            // Only the firmware of the balance's hardware is offered.
            Assert.Equal("HW-XPR205", activity.Identification);
            Assert.Equal("XPR-2.1 firmware", Assert.Single(viewModel.Firmwares).Name);
            Assert.Same(viewModel.Firmwares[0], viewModel.SelectedFirmware);

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await WaitForAsync(() => activity.State == FirmwareUpdaterState.UpdateFinished, "updated");

            Assert.Equal(ExecutorResult.Passed, activity.Result);
            Assert.Equal(FirmwareLines, _balance.GetSetting("XP3102"));
            Assert.Equal("0", _balance.GetSetting("XP3100")[0]);
            Assert.Contains("XPR-2.1 firmware", _h.LastRecord);
            viewModel.ProceedCommand.Execute();
            await CompletedAsync(activity);
        }

        /// <summary>
        /// The serial update switches the balance to its boot monitor on the connection of the core
        /// and sends the firmware over the serial port the user chose. The screen lists the serial
        /// ports of the machine; the port of the stand-in is none of them, so it is chosen as the
        /// user would, and the update started as the screen's Proceed does with a port.
        /// </summary>
        [Fact]
        public async Task SerialFirmwareUpdateSendsTheFirmwareOverTheChosenSerialPort()
        {
            AddFirmwareToArchive();
            await ConnectAsync();
            using var line = new SicsSerialLine(_balance);
            var activity = (FirmwareUpdateSerialActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.FirmwareUpdate.FirmwareUpdateSerialActivity");
            var viewModel = ViewModel<FirmwareUpdateSerialActivityViewModel>(activity);
            Assert.Equal(SerialPort.GetPortNames(), viewModel.AvailableInterfaceNames);
            viewModel.InterfaceName = line.PortName;

            await activity.UpdateAsync();

            Assert.Equal(FirmwareUpdaterState.UpdateFinished, activity.State);
            Assert.Equal(FirmwareLines, _balance.GetSetting("XP3102"));
            // Every firmware line came over the serial port, none over the LAN connection.
            Assert.Equal(FirmwareLines.Length, line.ReceivedLines.Count(l => l.StartsWith("XP3102")));
            Assert.Equal(FirmwareLines.Length, _balance.ReceivedCommands.Count(c => c.StartsWith("XP3102")));
            Assert.Contains("XP3103", line.ReceivedLines);
        }

        [Fact]
        public async Task SerialFirmwareUpdateOffersOnlyClosingWithoutSerialPortAndFailsWhenTheBalanceRefuses()
        {
            AddFirmwareToArchive();
            await ConnectAsync();
            _balance.Settings.RefusesUnlock = true;
            var activity = (FirmwareUpdateSerialActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.FirmwareUpdate.FirmwareUpdateSerialActivity");
            Assert.Equal(SerialPort.GetPortNames().Any() ? ErrorState.None : ErrorState.NoSerialPorts, activity.ErrorState);

            await activity.UpdateAsync();

            Assert.Equal(FirmwareUpdaterState.UpdateFailed, activity.State);
            Assert.Equal(ExecutorResult.Failed, activity.Result);
            Assert.DoesNotContain(_balance.ReceivedCommands, c => c.StartsWith("XP3102"));
        }

        [Fact]
        public async Task ParameterSettingsReportIsSuspendedThenResumedAsLeftAndExportedToTheDsm()
        {
            _h.User.Grant(ServiceTools.ParameterSettingsReport, "ApplicationSettings/Application/View1/ServiceDocument111");
            _h.User.SignatureFile = "jd.png";
            await ConnectAsync();
            const string report = "PRIRONOR.Lars3.Balance.Report.SettingsReport.WeighingSettingsReportActivity";
            var first = (WeighingSettingsReportActivity)await _h.RunActivityAsync(report);
            Assert.Equal(BalanceSettingsReportState.EditModeNew, first.State);
            first.SaveReport();
            await WaitForAsync(() => first.State == BalanceSettingsReportState.ReportSaved);
            Assert.Equal(ReportMode.SaveDone, first.Mode);
            first.Finish();
            await _h.WaitIdleAsync();

            var second = (WeighingSettingsReportActivity)await _h.RunActivityAsync(report);
            Assert.Equal(BalanceSettingsReportState.EditFinalAsLeft, second.State);
            Assert.Contains(second.Report.Groups.Single(g => g.Key == "InstrumentSettings").Items, i => i.ValueAsFound != null && i.Value == i.ValueAsFound);
            second.Remarks = "Checked";
            await second.ExportReport(true);

            Assert.Equal(BalanceSettingsReportState.ReadyToFinish, second.State);
            string path = Assert.Single(_h.Dsm.FilePaths, p => p.EndsWith("ParameterSettings/ParameterSettingsReportV2.xml"));
            string exported = System.Text.Encoding.UTF8.GetString(_h.Dsm.GetFile(path));
            Assert.Contains("Checked", exported);
            Assert.Contains("jd.png", exported);
            Assert.Contains("ParameterSettingsReport", _h.LastRecord);
        }

        [Fact]
        public async Task ParameterSettingsReportStopsWithoutTheTechniciansRight()
        {
            await ConnectAsync();
            var activity = (WeighingSettingsReportActivity)await _h.RunActivityAsync("PRIRONOR.Lars3.Balance.Report.SettingsReport.WeighingSettingsReportActivity");

            Assert.Equal(BalanceSettingsReportState.UserHasNoRights, activity.State);
            Assert.Null(activity.Report);
        }

        [Fact]
        public async Task HomeViewModelShowsTheBalanceStateWithItsStatus()
        {
            await ConnectAsync();
            var home = Assert.IsType<HomeActivity>(_h.Executor.CurrentActivity);
            await WaitForAsync(() => home.IsUpdated);

            var viewModel = new HomeActivityViewModel(home, _h.Core);

            Assert.True(viewModel.IsConnected);
            Assert.Equal("XPR205", viewModel.BalanceModel);
            Assert.Equal(ItemStatus.Ok, viewModel.BalanceModelStatus);
            Assert.Equal(ItemStatus.Ok, viewModel.SerialNumberStatus);
            Assert.NotEqual(ItemStatus.Unknown, viewModel.InstrumentStatus);
        }
    }
}
