using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using G5Instrument;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.SetToShippingMode;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Data.StartG5SwUpdate;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.FunctionalTests.InterfaceTests;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.PerformanceTests.TestWithSlides;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Properties;
using PRIRONOR.Lars3.AnaNewDevices.Cellula.Tools.PasswordReset;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Style.Controls;
using PRIRONOR.Lars3.Tests.Harness;
using static PRIRONOR.Lars3.Tests.Harness.ProgramHarness;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using Prism.Commands;
using ServiceInterface;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Cellula
{
    /// <summary>
    /// The Cellula jobs run through the program: the core connects to a simulated Cellula over the G5
    /// Ethernet connector, each job is started by name through the executor, and a test's checklist shows
    /// the result the instrument computed from the slide in its slot or its components.
    /// </summary>
    [Collection("G5 instrument")]
    public class CellulaTests : IAsyncLifetime, IDisposable
    {
        private const string Ns = "PRIRONOR.Lars3.AnaNewDevices.Cellula.";
        private const string Serial = "CE00000001";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "CellulaTests_" + Guid.NewGuid().ToString("N"));
        private G5InstrumentSimulator _instrument;
        private CellulaMethodRunner _runner;
        private ProgramHarness _h;

        public async Task InitializeAsync()
        {
            CommonBaseConstants.DataRootPath = Path.Combine(_root, "Data");
            CommonBaseConstants.TempRootPath = Path.Combine(_root, "Temp");
            _instrument = new G5InstrumentSimulator(new InstrumentInfo
            {
                Name = "Cellula", Type = "Cellula", Family = "G5", Interface = "Ethernet",
                Modules = { new ModuleInfo { Id = 1, Name = "Cellula", SerialNumber = Serial, SoftwareVersion = "1.4.0", HardwareVersion = "B" } }
            });
            _instrument.SetProperty("Service.LastDate", new DateTime(2020, 1, 1));
            _instrument.SetProperty("Service.NextDate", new DateTime(2021, 1, 1));
            _instrument.SetProperty("Service.ShippingMode", false);
            foreach (var statistic in new[] { "Memory.Free", "Memory.Total", "Measurements.Stored", "Measurements.Total", "Battery.WorkingTime", "Device.WorkingTime", "Battery.FullChargingCycles" })
                _instrument.SetProperty("Statistics." + statistic, 1000);
            foreach (var plugin in new[] { "CellCount", "CellCountAndViability" })
            {
                _instrument.SetProperty("Setup.Plugin." + plugin + ".ApplicationVersion", plugin + " 3.1");
                _instrument.SetProperty("Setup.Plugin." + plugin + ".AlgorithmVersion", plugin + " 7.2");
            }
            _instrument.SetProperty("Setup.Device.PlatformVersion", "5.0");
            _runner = new CellulaMethodRunner(_instrument).Attach();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServiceInterfaceSettings.PortOverride = port;
            _instrument.Start(port);

            _h = new ProgramHarness();
            _h.AddDevice("Cellula", Serial);
            await _h.StartAsync();
            await _h.Core.ConnectAsync(CancellationToken.None, _h.Core.Connectors.OfType<G5EthernetConnector>().Single());
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            // The core shows the home activity on connect; it reads the instrument first.
            await Until(() => (_h.Executor.CurrentActivity as HomeActivity)?.IsUpdated ?? false);
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _instrument.Dispose();
            ServiceInterfaceSettings.PortOverride = null;
            _h.Dispose();
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _h?.Dispose();

        [Fact]
        public async Task HomeActivityReadsTheInstrumentAndDatesTheLastService()
        {
            var home = (HomeActivity)_h.Executor.CurrentActivity;

            Assert.Equal("CellCount 3.1", home.PluginList[0].PluginApplVersion);
            Assert.Equal(DateTime.UtcNow.Date, ((DateTime)_instrument.GetProperty("Service.LastDate")).Date);
            Assert.Contains("Base:Connect", _h.LastRecord);
            // The home reads no battery or fan result: only its model check is known.
            var screen = (HomeActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(home);
            Assert.Equal(ItemStatus.Ok, screen.CellulaModelStatus);
            Assert.Equal(new[] { ItemStatus.Unknown, ItemStatus.Unknown, ItemStatus.Unknown }, new[] { screen.ResultBatteryHealthStatus, screen.ResultBatteryCapacityStatus, screen.ResultFanCheckStatus });
        }

        [Theory]
        [InlineData("Checklist.VisualChecks.VisualChecksActivity", 12)]
        [InlineData("Checklist.Cleaning.CleaningActivity", 3)]
        [InlineData("Checklist.FunctionalChecks.FunctionalChecksActivity", 4)]
        public async Task ChecklistAnsweredPassedIsRecorded(string activity, int items)
        {
            var checklist = (ChecklistActivity)await _h.RunActivityAsync(Ns + activity);
            foreach (var item in checklist.Checklist)
                item.Options.First().IsChecked = true;
            Assert.Equal(items, checklist.Checklist.Count());

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Contains(Ns + activity, _h.LastRecord);
        }

        [Theory]
        [InlineData("PV_Test_Slide_1E6", 0.02, ExecutorResult.Passed, "1017450")]
        [InlineData("PV_Test_Slide_1E6", 0.15, ExecutorResult.Failed, "1147125")]
        [InlineData("PV_Test_Slide_1E5", 0.0, ExecutorResult.NotAvailable, "997500")]
        public async Task SlideTestCountsTheSlideAndJudgesItsTolerance(string slide, double deviation, ExecutorResult expected, string firstCount)
        {
            _runner.CountingDeviation = deviation;
            _runner.Slide = new PvkTestSlide { Type = slide, SerialNumber = "S1", LotNumber = "L7", NominalConcentration = 1e6, ReferenceConcentration = 1e6, ExpiryYear = 2030, ExpiryMonth = 6 };
            var test = (TestWithSlidesActivity)await _h.RunActivityAsync(Ns + "PerformanceTests.TestWithSlides.TestWithSlidesActivity");
            var screen = (TestWithSlidesActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(test);

            Press(screen.RunConcentr_2_TestAsyncCommand);
            await Until(() => !test.TestIsRunning);

            Assert.Equal(6, test.SlideTestResultsCollection.Count);
            Assert.Equal(firstCount, test.SlideTestResultsCollection[0].Total);
            Assert.Equal(expected, test.GetResult(CellulaText.Concentration_2, test.Checklist));
            // A slide of another type is recorded but does not count as the test's result.
            Assert.Equal(slide != "PV_Test_Slide_1E6", test.WrongSlidePackageDetected);
            // Opened from the menu (outside a workflow), Finish finishes and records the step.
            Press(screen.ProceedCommand);
            Assert.Equal(expected, test.Result);
            Assert.Contains(firstCount, _h.LastRecord);
        }

        [Theory]
        [InlineData("FunctionalTests.InterfaceTests.InterfaceTestsActivity", "RunRfIdReaderTestAsyncCommand", "USB", "RfidReadWrite", ExecutorResult.Passed)]
        [InlineData("FunctionalTests.InterfaceTests.InterfaceTestsActivity", "RunUsbcPortTestAsyncCommand", "USB", "UsbCPort", ExecutorResult.Failed)]
        [InlineData("FunctionalTests.DiagnosticsTests.DiagnosticsActivity", "RunFanCheckAsyncCommand", "FAN", "FanCheck", ExecutorResult.Failed)]
        [InlineData("FunctionalTests.DiagnosticsTests.DiagnosticsActivity", "LightSourceCheckAsyncCommand", "FAN", "LightSourceCheck", ExecutorResult.Passed)]
        public async Task ComponentTestShowsWhatTheInstrumentFound(string activity, string command, string defective, string item, ExecutorResult expected)
        {
            _runner.DefectiveComponents.Add(defective);
            var test = (ChecklistActivity)await _h.RunActivityAsync(Ns + activity);
            var screen = new ViewModelLocator(_h.Core).ResolveViewModel(test);
            Press((DelegateCommand)screen.GetType().GetProperty(command).GetValue(screen));
            await Until(() => !(bool)screen.GetType().GetProperty("TestIsRunning").GetValue(screen));

            var row = test.Checklist.Single(i => i.Identifier == CellulaText.ResourceManager.GetString(item));
            Assert.Equal(expected, row.Options.First(o => o.IsChecked).RelatedResult);
            // Opened from the menu (outside a workflow), Finish finishes and records the step.
            Press(((ChecklistActivityViewModel)screen).ProceedCommand);
            Assert.Equal(expected, test.Result);
            Assert.Contains(Ns + activity, _h.LastRecord);
        }

        /// <summary>A diagnostics test started while the instrument is not connected fails and ends.</summary>
        [Fact]
        public async Task DiagnosticsTestWithoutTheInstrumentFails()
        {
            var test = (ChecklistActivity)await _h.RunActivityAsync(Ns + "FunctionalTests.DiagnosticsTests.DiagnosticsActivity");
            var screen = (AnaNewDevices.Cellula.FunctionalTests.DiagnosticsTests.DiagnosticsActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(test);
            _instrument.Stop();
            await Until(() => _h.Core.CoreState == CoreState.Disconnected);

            Press(screen.RunFanCheckAsyncCommand);
            await Until(() => !screen.TestIsRunning);

            var row = test.Checklist.Single(i => i.Identifier == CellulaText.FanCheck);
            Assert.Equal(ExecutorResult.Failed, row.Options.First(o => o.IsChecked).RelatedResult);
        }

        /// <summary>Clicks the command's button: it must be enabled.</summary>
        private static void Press(DelegateCommand command)
        {
            Assert.True(command.CanExecute());
            command.Execute();
        }

        [Fact]
        public async Task ShippingModeIsSetOnTheInstrumentWhichIsThenUnloaded()
        {
            var activity = await ShippingModeActivated();

            await activity.Proceed();

            Assert.Equal(true, _instrument.GetProperty("Service.ShippingMode"));
            Assert.Equal(CoreState.Ready, _h.Core.CoreState);
        }

        /// <summary>Set on the instrument, the shipping mode is recorded for it.</summary>
        [Fact]
        public async Task ShippingModeSetIsRecordedForTheInstrument()
        {
            var activity = await ShippingModeActivated();

            await activity.Proceed();

            var records = Directory.GetFiles(Path.GetDirectoryName(((Core.Record.RecordService)_h.Resolve<PRIRONOR.Lars3.Record.IRecordService>()).LastRecordFile)).Select(File.ReadAllText);
            Assert.Contains(records, record => record.Contains("Cellula:SetToShippingModeTitle") && record.Contains(Serial));
        }

        [Fact]
        public async Task ShippingModeWriteThatFailsIsReportedAndTheDeviceStaysLoaded()
        {
            var activity = await ShippingModeActivated();
            // The link drops before the write.
            _instrument.Stop();
            await Until(() => _h.Core.CoreState == CoreState.Disconnected);

            await activity.Proceed();

            Assert.Equal(SetToShippingModeState.ActivationFailed, activity.State);
            Assert.Equal(CoreState.Disconnected, _h.Core.CoreState);
            await activity.Proceed();
            Assert.Contains("Cellula:SetToShippingModeTitle", _h.LastRecord);
        }

        [Fact]
        public async Task SoftwareUpdateLoadsTheFileIntoTheInstrument()
        {
            var file = Path.Combine(Directory.CreateDirectory(_root).FullName, "Cellula_2.0.1.mender");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });
            var update = (StartG5SwUpdateActivity)await _h.RunActivityAsync(Ns + "Data.StartG5SwUpdate.StartG5SwUpdateActivity");

            update.FileName = file;
            update.OpenFile(file);
            update.Proceed();
            Assert.Equal(LoadSoftwareState.AwaitingLoadFileConfirmation, update.State);
            update.Proceed();
            // The instrument restarts into the new software, the core loses it and the activity can finish.
            await Until(() => update.State == LoadSoftwareState.ReadyToFinish);
            update.Proceed();

            Assert.Equal(ExecutorResult.Passed, update.Result);
            Assert.Equal("2.0.1", _instrument.Info.Modules[0].SoftwareVersion);
            Assert.Equal(new byte[] { 1, 2, 3 }, _instrument.GetFile(DeviceFileSystem.Application, "Cellula_2.0.1.mender"));
        }

        [Fact]
        public async Task PasswordResetGivesAReplyCodeForAValidRequestCode()
        {
            var reset = (PasswordResetActivity)await _h.RunActivityAsync(Ns + "Tools.PasswordReset.PasswordResetActivity");

            Assert.Throws<ArgumentException>(() => reset.ServiceCode = "ABC123");
            Assert.Throws<ArgumentException>(() => reset.ServiceCode = "ABCDEFGHIJ012345678!");
            reset.ServiceCode = "ABCDEFGHIJ0123456789";
            reset.GenerateReplyCode();

            Assert.Equal(PasswordResetState.ReadyToFinish, reset.State);
            Assert.Equal(22, reset.TemporaryPassword.Length);
        }

        [Fact]
        public async Task FunctionalTestReportListsTheTestsTheInstrumentRan()
        {
            _h.User.Grant(ServiceTools.WorkFlowPro, "ApplicationSettings/Application/View1/ServiceDocument125");
            _h.User.SignatureFile = "Signature.png";
            var executable = (WorkflowBaseProExecutable)await _h.RunExecutableAsync(Ns + "Workflow.FunctionalTestReport.FunctionalTestReportExecutable");
            var dashboard = (StdWorkflowDashboardActivity)_h.Executor.CurrentActivity;

            foreach (var item in executable.Chapters.SelectMany(c => c.Items).ToList())
            {
                dashboard.StartItem(item);
                await _h.WaitIdleAsync();
                var step = _h.Executor.CurrentActivity;
                if (step is InterfaceTestsActivity interfaceTests)
                {
                    await interfaceTests.StartInterfaceTestJob(3);
                    await Until(() => !interfaceTests.TestIsRunning);
                }
                if (step is CreateReportActivity createReport)
                {
                    await createReport.ProceedAsync();
                    await createReport.ProceedAsync();
                }
                else
                    await ((ChecklistActivity)step).Finish();
                await _h.WaitIdleAsync();
            }
            dashboard.Finish();
            await _h.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, executable.Result);
            var report = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelnoTro", "LARS III", "Export", "FunctionalTests.xml"));
            Assert.Contains("CytoDirectFunctionalTest", report);
            Assert.Contains("Column1=\"" + CellulaText.RfidReadWrite + "\" Column2=\"" + "Balance:ChecklistResultPass".Translate() + "\"", report);
        }

        private async Task<SetToShippingModeActivity> ShippingModeActivated()
        {
            var activity = (SetToShippingModeActivity)await _h.RunActivityAsync(Ns + "Data.SetToShippingMode.SetToShippingModeActivity");
            activity.ShippingMode = SetToShippingModeActivity.ActivateDeactivateModes.Activate;
            await activity.Proceed();
            return activity;
        }
    }
}
