using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using G5Instrument;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.Tests.Harness;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using ServiceInterface;
using Xunit;

namespace PRIRONOR.Lars3.Tests.NineFocus
{
    /// <summary>
    /// The NineFocus jobs run through the program: the core connects to a simulated NineFocus with its modules
    /// over the G5 Ethernet connector, each job is started by name through the executor; a test step pushes its
    /// import, the instrument measures it and the step's checklist shows the result the instrument computed.
    /// The collection keeps the tests that set the static G5 port and data folders from running side by side.
    /// </summary>
    [Collection("G5 instrument")]
    public class NineFocusTests : IAsyncLifetime
    {
        private const string Ns = "PRIRONOR.Lars3.AnaNewDevices.NineFocus.";
        private const string Serial = "NF00000001";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "NineFocusTests_" + Guid.NewGuid().ToString("N"));
        private G5InstrumentSimulator _instrument;
        private NineFocusMethodRunner _runner;
        private readonly ProgramHarness _program = new ProgramHarness();

        public async Task InitializeAsync()
        {
            CommonBaseConstants.DataRootPath = Path.Combine(_root, "Data");
            CommonBaseConstants.TempRootPath = Path.Combine(_root, "Temp");
            // Calibration kit, ISFET kit and voltmeter files as the service technician keeps them.
            foreach (var kit in new[] { "K1_calibkit_meter.xml", "K2_calibkit_cond_ISFET.xml", "K3_voltmeter.xml" })
                ToolFile().Save(Path.Combine(CommonBaseConstants.ConfigDataPath, kit));

            var modules = new[] { ("NineFocus", Serial), ("AMM Cond", "AC01"), ("AMM pH Redox Ion", "AP01"), ("SB DES Cond", "SC01"),
                ("SB DES pH Redox", "SP01"), ("DO Sensor DES", "DO01"), ("DMM", "DM01"), ("Barometric Pressure Sensor USB", "PS01") };
            var info = new InstrumentInfo { Name = "NineFocus", Type = "NineFocus", Family = "G5", Interface = "Ethernet" };
            for (var i = 0; i < modules.Length; i++)
                info.Modules.Add(new ModuleInfo { Id = i + 1, Name = modules[i].Item1, SerialNumber = modules[i].Item2, SoftwareVersion = "2.1." + i });
            // An EasyMix stirrer on each AMM module and on the DMM (it shares its module's channel).
            foreach (var channel in new[] { 2, 3, 7 })
                info.Modules.Add(new ModuleInfo { Id = channel, Name = "EasyMix", SerialNumber = "EM0" + channel, SoftwareVersion = "1.0" });
            _instrument = new G5InstrumentSimulator(info);
            _instrument.SetProperty("Setup.Device.InstrumentSNR", Serial);
            _instrument.SetProperty("Service.LastServiceDate", DateTime.Today);
            _instrument.SetProperty("Service.NextServiceDate", DateTime.Today.AddYears(1));
            _instrument.SetProperty("Service.SaveResult", false);
            _instrument.SetProperty("Service.ServiceLife", 365);
            _instrument.SetProperty("Service.Contact", "");
            _runner = new NineFocusMethodRunner(_instrument).Attach();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServiceInterfaceSettings.PortOverride = port;
            _instrument.Start(port);

            _program.AddDevice("NineFocus", Serial, "Meter");
            await _program.StartAsync();
            await _program.Core.ConnectAsync(CancellationToken.None, _program.Core.Connectors.OfType<G5EthernetConnector>().Single());
            Assert.Equal(CoreState.Connected, _program.Core.CoreState);
            // The core shows the home activity on connect; it reads the instrument and builds the module overview
            // the steps list their modules from.
            for (var i = 0; i < 200 && !((_program.Executor.CurrentActivity as HomeActivity)?.IsUpdated ?? false); i++)
                await Task.Delay(50);
        }

        public async Task DisposeAsync()
        {
            await _program.Core.Shutdown();
            _program.Dispose();
            _instrument.Dispose();
            ServiceInterfaceSettings.PortOverride = null;
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        [Theory]
        [InlineData("Adjustments.AmmCond.AmmCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.InclNtc30kAdjustment, "InclNtc30k")]
        [InlineData("Adjustments.AmmPhRedoxIon.AmmPhRedoxIonAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.PhNtc30kAdjustment, "Ntc30k")]
        [InlineData("Adjustments.SbDesCond.SbDesCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.SbDesCondNtc30kAdjustment, "Ntc30k")]
        [InlineData("Calibrations.AmmCond.AmmCondCalibrationActivity", "StartJob", NineFocusTest.AmmCondConductivityCalibration, "Conductivity")]
        [InlineData("Calibrations.AmmPhRedoxIon.AmmPhRedoxIonCalibrationActivity", "StartAdjustmentJob", NineFocusTest.AmmPhRedoxIonNtc30kCalibration, "Ntc30k")]
        [InlineData("Calibrations.SbDesPhRedox.SbDesPhRedoxCalibrationActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kCalibration, "Ntc30k")]
        [InlineData("FunctionalTests.AmmCond.AmmCondTestsActivity", "StartJob", NineFocusTest.ConductivityFunctionTest, "Conductivity")]
        [InlineData("FunctionalTests.AmmPhRedoxIon.AmmPhRedoxIonTestsActivity", "StartJob", NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest, "Ntc30k")]
        [InlineData("FunctionalTests.BuiltInDmm.BuiltInDmmTestsActivity", "StartFunctionTestJob", NineFocusTest.StirrerTest, "StirrerTest")]
        [InlineData("FunctionalTests.Dmm.DmmTestsActivity", "StartFunctionTestJob", NineFocusTest.DigitalInputTest, "DigitalInputTest")]
        [InlineData("FunctionalTests.DoCapVerification.DoCapVerificationTestActivity", "StartFunctionTestJob", NineFocusTest.DoCapVerificationTest, "DoCapVerificationTitle")]
        [InlineData("FunctionalTests.PressureSensorTest.PressureSensorTestActivity", "StartFunctionTestJob", NineFocusTest.PressureSensorTest, "PressureSensorTest")]
        [InlineData("FunctionalTests.SbCond.SbCondTestsActivity", "StartJob", NineFocusTest.SbDesConductivityFunctionTest, "Conductivity")]
        [InlineData("FunctionalTests.SbPhRedox.SbPhRedoxTestsActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kFunctionTest, "Ntc30k")]
        [InlineData("Maintenance.AmmCond.AmmCondMaintenanceActivity", "StartJob", NineFocusTest.ConductivityMaintenance, "Conductivity")]
        [InlineData("Maintenance.AmmPhRedoxIon.AmmPhRedoxIonMaintenanceActivity", "StartMaintenanceJob", NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance, "Ntc30k")]
        [InlineData("Maintenance.SbDesCond.SbDesCondMaintenanceActivity", "StartJob", NineFocusTest.SbDesNtc30kMaintenance, "Ntc30k")]
        [InlineData("Maintenance.SbDesPhRedox.SbDesPhRedoxMaintenanceActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kMaintenance, "Ntc30k")]
        [InlineData("Workflow.FunctionalTest.AmmCond.AmmCondFtWorkflowActivity", "StartJob", NineFocusTest.StirrerTest, "StirrerTest")]
        [InlineData("Workflow.FunctionalTest.AmmPhRedoxIon.AmmPhRedoxIonFtWorkflowActivity", "StartMaintenanceJob", NineFocusTest.StirrerTest, "StirrerTest")]
        public async Task TestStepRunsTheMethodOnTheInstrumentAndShowsItsResult(string activity, string start, NineFocusTest test, string item)
        {
            var step = await RunStep(activity, start, test);

            Assert.Contains(NineFocusConstants.MethodName[test], _runner.MethodsRun);
            Assert.Equal(ExecutorResult.Passed, ResultOf(step, item));
        }

        [Fact]
        public async Task ConductivityOutOfToleranceFails()
        {
            _runner.Deviation = 0.01;

            var step = await RunStep("FunctionalTests.AmmCond.AmmCondTestsActivity", "StartJob", NineFocusTest.ConductivityFunctionTest);

            Assert.Equal(ExecutorResult.Failed, ResultOf(step, "Conductivity"));
        }

        [Fact]
        public async Task VisualChecksAnsweredPassedAreRecorded()
        {
            var checklist = (MultipleChecklistBaseActivity)await _program.Executor.ActivateActivityAsync(Ns + "CheckLists.VisualChecks.VisualChecksActivity");
            foreach (var item in checklist.ChecklistList.SelectMany(c => c.Checklist))
                item.Options.First().IsChecked = true;
            Assert.Equal(4, checklist.ChecklistList.Count());

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
        }

        [Fact]
        public async Task StoreResultsOnOffWritesTheModeToTheInstrument()
        {
            var step = (StoreResultsOnOffActivity)await _program.Executor.ActivateActivityAsync(Ns + "Data.StoreResultsOnOff.StoreResultsOnOffActivity");
            step.NewMode = StoreResultsOnOffActivity.ActivateDeactivateModes.Activate;

            await step.Proceed();

            Assert.Equal(true, _instrument.GetProperty("Service.SaveResult"));
        }

        [Fact]
        public async Task HomeActivityReadsTheInstrumentAndItsModules()
        {
            var home = Assert.IsType<HomeActivity>(_program.Executor.CurrentActivity);

            Assert.True(home.IsUpdated);
            Assert.DoesNotContain("NineFocus:AmmCondTestTitle", _program.Core.Context.DeviceInfoExclusionList.GetDeviceInfoExclusionList());
            Assert.Equal(Serial, home.SystemOverview.Single(m => m.ModuleType == AnaNewDevices.CommonBaseClasses.Data.ModuleType.NineFocus).ModuleSerialNumber);
            Assert.Equal("False", home.SettingsStatusAndStats.StoreResultsOnOffProperty.CurrentValue);
        }

        [Fact]
        public async Task ServiceDateWritesTheNextServiceDateToTheInstrument()
        {
            var step = (ServiceDateBaseActivity)await _program.Executor.ActivateActivityAsync(Ns + "Data.ServiceDate.ServiceDateActivity");
            step.SelectedFrequency = ServiceDateFrequency.InSixMonths;

            await step.Finish();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(DateTime.Today.AddMonths(6), ((DateTime)_instrument.GetProperty("Service.NextServiceDate")).Date);
            Assert.Equal((DateTime.Today.AddMonths(6) - DateTime.Today).Days, _instrument.GetProperty("Service.ServiceLife"));
        }

        [Fact]
        public async Task ModuleSelectionListsTheConnectedModules()
        {
            var step = (ModuleSelectionActivity)await _program.Executor.ActivateActivityAsync(Ns + "Maintenance.ModuleSelection.ModuleSelectionActivity");

            await step.Proceed();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(8, step.SystemOverview.Count);
        }

        [Fact]
        public async Task SoftwareUpdateLoadsThePackageOntoTheInstrument()
        {
            var package = Path.Combine(_root, "NineFocus_2.3.1.bin");
            File.WriteAllBytes(package, new byte[] { 1, 2, 3 });
            var step = (StartNineFocusSwUpdateActivity)await _program.Executor.ActivateActivityAsync(Ns + "Data.StartNineFocusSwUpdate.StartNineFocusSwUpdateActivity");
            step.FileName = package;
            step.OpenFile(package);

            step.Proceed();
            step.Proceed();
            for (var i = 0; i < 100 && step.State != LoadSoftwareState.AwaitingFinishLoadFile; i++)
                await Task.Delay(50);

            Assert.Equal("2.3.1", _instrument.Info.Modules[0].SoftwareVersion);
        }

        [Theory]
        [InlineData("Workflow.Maintenance.MaintenanceExecutable")]
        [InlineData("Workflow.FunctionalTest.FunctionalTestExecutable")]
        public async Task WorkflowStartsWithTheModuleSelection(string executable)
        {
            var workflow = (WorkflowBaseProExecutable)await _program.Executor.ActivateExecutableAsync(Ns + executable);

            Assert.Equal(NineFocusText.DefineModules, workflow.Chapters[0].Name);
        }

        private async Task<ChecklistActivity> RunStep(string activity, string start, NineFocusTest test)
        {
            var step = (ChecklistActivity)await _program.Executor.ActivateActivityAsync(Ns + activity);
            await (Task)step.GetType().GetMethod(start).Invoke(step, new object[] { test });
            var running = step.GetType().GetProperty("TestIsRunning");
            for (var i = 0; i < 200 && (bool)running.GetValue(step); i++)
                await Task.Delay(50);
            Assert.False((bool)running.GetValue(step));
            return step;
        }

        private static ExecutorResult ResultOf(ChecklistActivity step, string item)
        {
            var text = (string)typeof(NineFocusText).GetProperty(item).GetValue(null);
            return step.Checklist.First(i => i.Identifier == text).Options.First(o => o.IsChecked).RelatedResult;
        }

        /// <summary>A kit file: the kit's identification and the certified value of each resistor.</summary>
        private static XDocument ToolFile()
        {
            XElement Param(string name, string value) => new XElement("param", new XAttribute("name", name), value);
            var resistors = new[] { "Conductivity 10 Ω", "Conductivity 150 Ω", "Conductivity 1.5 kΩ", "Conductivity 15 kΩ", "Conductivity 150 kΩ",
                "Conductivity 1 MΩ", "NTC 30 kΩ, 0 °C", "NTC 30 kΩ, 25 °C", "NTC 30 kΩ, 50 °C", "NTC 30 kΩ, 75 °C", "NTC 30 kΩ, 100 °C", "Pt1000, 0 °C", "Pt1000, 100 °C" };
            return new XDocument(new XElement("pdk-db", new XElement("resources",
                new XElement("record", new XAttribute("type", "LarsToolBox"), new XElement("param-list",
                    Param("pk", "Servicetool_kit"), Param("manufacturer", "Kit maker"), Param("article_id", "A-1"), Param("serial_id", "S-1"),
                    Param("certificate_id", "C-1"), Param("certificate_date", "2025-01-01T00:00:00.000"), Param("expired_date", "2030-01-01T00:00:00.000"))),
                resistors.Select((r, i) => new XElement("record", new XAttribute("type", "ServiceValuesRecord"),
                    new XElement("param-list", Param("resistor_designation", r), Param("certified_value", (100 + i).ToString())))))));
        }
    }
}
