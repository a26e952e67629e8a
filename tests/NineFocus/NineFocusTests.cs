using System;
using System.Globalization;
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
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceCommunication;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StartNineFocusSwUpdate;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Data.StoreResultsOnOff;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.AmmCond;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests.PressureSensorTest;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance.ModuleSelection;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Properties;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using static PRIRONOR.Lars3.Tests.Harness.ProgramHarness;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.CreateReport;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdDashboard;
using Prism.Commands;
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
    public class NineFocusTests : IAsyncLifetime, IDisposable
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

            // The base unit is channel 0, the modules channels 1 to 6, the USB pressure sensor channel 19.
            var modules = new[] { (0, "NineFocus", Serial), (1, "AMM Cond", "AC01"), (2, "AMM pH Redox Ion", "AP01"), (3, "SB DES Cond", "SC01"),
                (4, "SB DES pH Redox", "SP01"), (5, "DO Sensor DES", "DO01"), (6, "DMM", "DM01"), (19, "Barometric Pressure Sensor USB", "PS01") };
            var info = new InstrumentInfo { Name = "NineFocus", Type = "NineFocus", Family = "G5", Interface = "Ethernet" };
            foreach (var (channel, name, serialNumber) in modules)
                info.Modules.Add(new ModuleInfo { Id = channel, Name = name, SerialNumber = serialNumber, SoftwareVersion = "2.1." + channel });
            // An EasyMix stirrer on each AMM module and on the DMM (it shares its module's channel).
            foreach (var channel in new[] { 1, 2, 6 })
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

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _program.Dispose();

        [Theory]
        [InlineData("Adjustments.AmmCond.AmmCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.InclNtc30kAdjustment, "InclNtc30k")]
        [InlineData("Adjustments.AmmPhRedoxIon.AmmPhRedoxIonAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.PhNtc30kAdjustment, "Ntc30k")]
        [InlineData("Adjustments.SbDesCond.SbDesCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.SbDesCondNtc30kAdjustment, "Ntc30k")]
        [InlineData("Adjustments.SbDesPhRedox.SbDesPhRedoxAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kAdjustment, "Ntc30k")]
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

        /// <summary>The external NTC adjustment's record names the module type it adjusted, as the instrument returns it.</summary>
        [Fact]
        public async Task ExternalNtcAdjustmentNamesItsModuleType()
        {
            var step = (AmmCondAdjustmentActivity)await RunStep("Adjustments.AmmCond.AmmCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.ExternalNtc30kAdjustment);

            Assert.Equal(ExecutorResult.Passed, ResultOf(step, "ExternalNtc30k"));
            Assert.Equal("AMM Cond", step.MethodExecutor.ResultXml.Descendants("param").Single(p => (string)p.Attribute("name") == "module_typ").Value);
        }

        /// <summary>
        /// The instrument is busy with another method, so a calibration cannot start on it: the step stays not
        /// performed (and the calibration incomplete) instead of showing Performed.
        /// </summary>
        [Theory]
        [InlineData("Calibrations.AmmCond.AmmCondCalibrationActivity", "StartJob", NineFocusTest.AmmCondConductivityCalibration, "Conductivity")]
        [InlineData("Calibrations.AmmPhRedoxIon.AmmPhRedoxIonCalibrationActivity", "StartAdjustmentJob", NineFocusTest.AmmPhRedoxIonNtc30kCalibration, "Ntc30k")]
        [InlineData("Calibrations.SbDesPhRedox.SbDesPhRedoxCalibrationActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kCalibration, "Ntc30k")]
        public async Task ACalibrationTheInstrumentRefusesIsNotPerformed(string activity, string start, NineFocusTest test, string item)
        {
            _instrument.MethodDuration = TimeSpan.FromMinutes(1);

            var step = await RunStep(activity, start, test, () => _program.Resolve<IDeviceCommunication>().ExecuteMethodAsync(CancellationToken.None, "SpHBusy", ""));

            Assert.Equal(ExecutorResult.NotAvailable, ResultOf(step, item));
        }

        /// <summary>
        /// The link to the instrument drops before a test button is pressed: the test cannot push its import, and
        /// its row shows Fail.
        /// </summary>
        [Theory]
        [InlineData("FunctionalTests.SbCond.SbCondTestsActivity", "StartJob", NineFocusTest.SbDesConductivityFunctionTest, "Conductivity")]
        [InlineData("FunctionalTests.SbPhRedox.SbPhRedoxTestsActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kFunctionTest, "Ntc30k")]
        [InlineData("Maintenance.AmmCond.AmmCondMaintenanceActivity", "StartJob", NineFocusTest.ConductivityMaintenance, "Conductivity")]
        [InlineData("Maintenance.AmmPhRedoxIon.AmmPhRedoxIonMaintenanceActivity", "StartMaintenanceJob", NineFocusTest.AmmPhRedoxIonPhNtc30kMaintenance, "Ntc30k")]
        [InlineData("Maintenance.SbDesCond.SbDesCondMaintenanceActivity", "StartJob", NineFocusTest.SbDesNtc30kMaintenance, "Ntc30k")]
        [InlineData("Maintenance.SbDesPhRedox.SbDesPhRedoxMaintenanceActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kMaintenance, "Ntc30k")]
        [InlineData("Adjustments.SbDesCond.SbDesCondAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.SbDesCondNtc30kAdjustment, "Ntc30k")]
        [InlineData("Adjustments.SbDesPhRedox.SbDesPhRedoxAdjustmentActivity", "StartAdjustmentJob", NineFocusTest.SbDesPhRedoxNtc30kAdjustment, "Ntc30k")]
        public async Task ATestThatCannotStartIsRecordedFailed(string activity, string start, NineFocusTest test, string item)
        {
            var step = await RunStep(activity, start, test, async () =>
            {
                _instrument.Stop();
                await Until(() => _program.Core.CoreState == CoreState.Disconnected);
            });

            Assert.Empty(_runner.MethodsRun);
            Assert.Equal(ExecutorResult.Failed, ResultOf(step, item));
        }

        /// <summary>
        /// Without the calibration kit's tool file the external NTC adjustment fails before it reaches the instrument:
        /// its row shows Fail and the screen is usable again.
        /// </summary>
        [Fact]
        public async Task AFailedAdjustmentStartIsRecordedAndLeavesTheScreenUsable()
        {
            File.Delete(Path.Combine(CommonBaseConstants.ConfigDataPath, "K1_calibkit_meter.xml"));
            var step = (AmmCondAdjustmentActivity)await _program.RunActivityAsync(Ns + "Adjustments.AmmCond.AmmCondAdjustmentActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (AmmCondAdjustmentActivityViewModel)ViewModelOf(step);

            viewModel.RunExternalNtc30kAdjustmentAsyncCommand.Execute();
            await Until(() => viewModel.RunExternalNtc30kAdjustmentAsyncCommand.CanExecute());

            Assert.Empty(_runner.MethodsRun);
            Assert.Equal(ExecutorResult.Failed, ResultOf(step, "ExternalNtc30k"));
            Assert.True(viewModel.ProceedCommand.CanExecute());
        }

        /// <summary>
        /// The link to the instrument drops before the pressure sensor test is pressed: the test cannot run, its row
        /// shows Fail and the screen is usable again.
        /// </summary>
        [Fact]
        public async Task APressureSensorTestThatCannotRunIsRecordedFailed()
        {
            var step = (ChecklistActivity)await _program.RunActivityAsync(Ns + "FunctionalTests.PressureSensorTest.PressureSensorTestActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (PressureSensorTestActivityViewModel)ViewModelOf(step);
            _instrument.Stop();
            await Until(() => _program.Core.CoreState == CoreState.Disconnected);

            viewModel.RunPressureSensorTestAsyncCommand.Execute();
            await Until(() => viewModel.RunPressureSensorTestAsyncCommand.CanExecute());

            Assert.Empty(_runner.MethodsRun);
            Assert.Equal(ExecutorResult.Failed, ResultOf(step, "PressureSensorTest"));
        }

        /// <summary>The ISFET kit's file does not name the kit's maker: the test still runs on the instrument and shows its result.</summary>
        [Fact]
        public async Task ATestRunsWithAKitFileLackingTheMaker()
        {
            var kit = Path.Combine(CommonBaseConstants.ConfigDataPath, "K2_calibkit_cond_ISFET.xml");
            var file = XDocument.Load(kit);
            file.Descendants("param").Single(p => (string)p.Attribute("name") == "manufacturer").Remove();
            file.Save(kit);

            var step = await RunStep("FunctionalTests.AmmCond.AmmCondTestsActivity", "StartJob", NineFocusTest.ConductivityFunctionTest);

            Assert.Contains(NineFocusConstants.MethodName[NineFocusTest.ConductivityFunctionTest], _runner.MethodsRun);
            Assert.Equal(ExecutorResult.Passed, ResultOf(step, "Conductivity"));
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

        /// <summary>
        /// The link drops before the new mode is written: the step shows the error, and Finish, as it says, ends the
        /// step with a record of the mode the instrument kept.
        /// </summary>
        [Fact]
        public async Task StoreResultsOnOffFinishesAfterAFailedWrite()
        {
            var step = (StoreResultsOnOffActivity)await _program.RunActivityAsync(Ns + "Data.StoreResultsOnOff.StoreResultsOnOffActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (StoreResultsOnOffActivityViewModel)ViewModelOf(step);
            _instrument.Stop();
            await Until(() => _program.Core.CoreState == CoreState.Disconnected);
            viewModel.NewMode = StoreResultsOnOffActivity.ActivateDeactivateModes.Activate;

            viewModel.ProceedCommand.Execute();
            await Until(() => step.State == StoreResultsOnOffState.ErrorState);
            await Press(viewModel.ProceedCommand, step);

            Assert.Contains("Key=\"NineFocus:StoreResultsOnOffTitle\" Value=\"" + NineFocusText.Off + "\"", _program.LastRecord);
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
            var step = (ServiceDateBaseActivity)await _program.RunActivityAsync(Ns + "Data.ServiceDate.ServiceDateActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (ServiceDateBaseActivityViewModel)ViewModelOf(step);
            viewModel.NextServiceDate = DateTime.Today.AddDays(10);
            viewModel.SelectedFrequency = ServiceDateFrequency.InSixMonths;

            Assert.Equal(DateTime.Today.AddMonths(6), viewModel.NextServiceDate);
            await Press(viewModel.ProceedCommand, step);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(DateTime.Today.AddMonths(6), ((DateTime)_instrument.GetProperty("Service.NextServiceDate")).Date);
            Assert.Equal((DateTime.Today.AddMonths(6) - DateTime.Today).Days, _instrument.GetProperty("Service.ServiceLife"));
        }

        /// <summary>
        /// The module selection lists the connected modules; a tool file that a selected module needs and the
        /// technician lacks fails it, unless the user unticks the modules that need it.
        /// </summary>
        [Theory]
        [InlineData(new string[0], ExecutorResult.Failed)]
        [InlineData(new[] { "AMM Cond", "SB DES Cond" }, ExecutorResult.Passed)]
        public async Task ModuleSelectionNeedsTheToolFilesOfTheSelectedModules(string[] unticked, ExecutorResult expected)
        {
            File.Delete(Path.Combine(CommonBaseConstants.ConfigDataPath, "K2_calibkit_cond_ISFET.xml"));
            var step = (ModuleSelectionActivity)await _program.RunActivityAsync(Ns + "Maintenance.ModuleSelection.ModuleSelectionActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (ModuleSelectionActivityViewModel)ViewModelOf(step);
            // The pressure sensor is an accessory of the base unit, not a module.
            Assert.Equal(7, viewModel.SystemOverview.Count);
            Assert.Equal(Serial, viewModel.SystemOverview[0].ModuleSerialNumber);

            foreach (var module in viewModel.SystemOverview.Where(m => unticked.Contains(m.ModuleName)))
            {
                module.IsSelected = false;
                viewModel.CheckClick();
            }
            await Press(viewModel.ProceedCommand, step);

            Assert.Equal(expected, step.Result);
        }

        /// <summary>
        /// Without the ISFET kit's tool file the screen says so; a conductivity test started anyway fails before it
        /// reaches the instrument, its row shows Fail, and the screen is usable again: the tests can be started and the step finished.
        /// </summary>
        [Fact]
        public async Task AFailedTestRunLeavesTheScreenUsable()
        {
            File.Delete(Path.Combine(CommonBaseConstants.ConfigDataPath, "K2_calibkit_cond_ISFET.xml"));
            var step = (AmmCondTestsActivity)await _program.RunActivityAsync(Ns + "FunctionalTests.AmmCond.AmmCondTestsActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (AmmCondTestsActivityViewModel)ViewModelOf(step);
            Assert.Equal(NineFocusText.ServiceToolFileMissingInstruction, viewModel.Instruction.Text);

            viewModel.RunConductivityTestAsyncCommand.Execute();
            await Until(() => viewModel.RunConductivityTestAsyncCommand.CanExecute());

            Assert.Empty(_runner.MethodsRun);
            Assert.Equal(ExecutorResult.Failed, ResultOf(step, "Conductivity"));
            Assert.True(viewModel.ProceedCommand.CanExecute());
        }

        [Fact]
        public async Task SoftwareUpdateLoadsThePackageOntoTheInstrument()
        {
            var package = Path.Combine(_root, "NineFocus_2.3.1.bin");
            File.WriteAllBytes(package, new byte[] { 1, 2, 3 });
            var step = (StartNineFocusSwUpdateActivity)await _program.RunActivityAsync(Ns + "Data.StartNineFocusSwUpdate.StartNineFocusSwUpdateActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = (StartNineFocusSwUpdateActivityViewModel)ViewModelOf(step);

            // The file the user picks is opened, and the step waits for the user to load it.
            viewModel.FileName = package;
            Assert.Equal(LoadSoftwareState.AwaitingLoadFileConfirmation, step.State);
            viewModel.ProceedCommand.Execute();
            await Until(() => step.State == LoadSoftwareState.AwaitingFinishLoadFile);

            Assert.Equal("2.3.1", _instrument.Info.Modules[0].SoftwareVersion);
        }

        /// <summary>
        /// Each workflow runs from its dashboard as the technician drives it: the modules are picked on the module
        /// selection screen (the DMM left out), every step's test buttons are pressed and the step finished, and
        /// the report holds the results of the modules the instrument tested.
        /// </summary>
        [Theory]
        [InlineData("Workflow.Maintenance.MaintenanceExecutable", "ServiceDocument103", "Maintenance.xml", "SensorInputs", "(Sn: AC01)", "(Sn: AP01)", "(Sn: SC01)", "(Sn: SP01)", "oDO sensor cap")]
        [InlineData("Workflow.FunctionalTest.FunctionalTestExecutable", "ServiceDocument126", "FunctionalTest.xml", "VerificationAndFunctionalChecks", "BaseUnitTitle", "SensorInputs", "(Sn: AC01)", "(Sn: AP01)", "StirrerTestIsSuccessful", "oDO sensor cap")]
        public async Task WorkflowRunsFromTheModuleSelectionToItsReport(string executable, string reportRight, string reportFile, params string[] reported)
        {
            _program.User.Grant(ServiceTools.WorkFlowPro, "ApplicationSettings/Application/View1/" + reportRight);
            _program.User.SignatureFile = "Signature.png";
            var report = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelnoTro", "LARS III", "Export", reportFile);
            await _program.RunAloneAsync();
            if (File.Exists(report))
                File.Delete(report);
            var workflow = (WorkflowBaseProExecutable)await _program.RunExecutableAsync(Ns + executable);
            var dashboard = (StdWorkflowDashboardActivity)_program.Executor.CurrentActivity;
            Assert.Equal(NineFocusText.DefineModules, Assert.Single(workflow.Chapters).Name);

            // The chapters after the module selection are added once the modules are selected.
            for (var chapter = 0; chapter < workflow.Chapters.Count; chapter++)
                foreach (var item in workflow.Chapters[chapter].Items.ToList())
                {
                    dashboard.StartItem(item);
                    await _program.WaitIdleAsync();
                    await RunWorkflowStep(_program.Executor.CurrentActivity);
                    Assert.Same(dashboard, _program.Executor.CurrentActivity);
                    Assert.NotEqual(ExecutorResult.NotAvailable, item.Result);
                }
            dashboard.Finish();
            await _program.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Passed, workflow.Result);
            var text = File.ReadAllText(report);
            foreach (var result in reported)
                Assert.Contains(typeof(NineFocusText).GetProperty(result)?.GetValue(null) as string ?? result, text);
            Assert.DoesNotContain(NineFocusText.DmmOptionalTitle, text);
        }

        /// <summary>
        /// On a German Windows the maintenance report still prints a kit resistor certified as "1499.8" Ω (the kit
        /// file's dot decimal) as 1.499800 kΩ.
        /// </summary>
        [Fact]
        public async Task MaintenanceReportPrintsTheKitValuesAlsoUnderAGermanCulture()
        {
            var kit = Path.Combine(CommonBaseConstants.ConfigDataPath, "K1_calibkit_meter.xml");
            var file = XDocument.Load(kit);
            var certified = file.Descendants("param-list").Single(l => l.Elements().Any(p => p.Value == "Conductivity 1.5 kΩ")).Elements().Last();
            certified.Value = "1499.8";
            certified.AddBeforeSelf(new XElement("param", new XAttribute("name", "nominal_value"), "1500"));
            file.Save(kit);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                await WorkflowRunsFromTheModuleSelectionToItsReport("Workflow.Maintenance.MaintenanceExecutable", "ServiceDocument103", "Maintenance.xml", "1.499800");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// A step of a NineFocus workflow driven as on its screen: the modules but the DMM are selected, each test
        /// button of a test step is pressed and its test awaited, checklists are answered, then the step finishes.
        /// </summary>
        private async Task RunWorkflowStep(IActivity step)
        {
            await ProgramHarness.ActivatedAsync(step);
            // The report step's view model cannot be built yet (RegisterProperty casts its dates): its
            // activity is driven as its view model does.
            var viewModel = step is CreateReportActivity ? null : ViewModelOf(step);
            switch (step)
            {
                case ModuleSelectionActivity:
                    var selection = (ModuleSelectionActivityViewModel)viewModel;
                    // The user unticks the DMM's box; each click has the step check the tool files again.
                    selection.SystemOverview.Single(m => m.ModuleName == "DMM").IsSelected = false;
                    selection.CheckClick();
                    await Press(selection.ProceedCommand, step);
                    return;
                case CreateReportActivity createReport:
                    await createReport.ProceedAsync();
                    Assert.Equal(CreateReportState.Created, createReport.State);
                    await createReport.ProceedAsync();
                    break;
                case ServiceDateBaseActivity:
                    var serviceDate = (ServiceDateBaseActivityViewModel)viewModel;
                    serviceDate.SelectedFrequency = ServiceDateFrequency.InOneYear;
                    Assert.True(serviceDate.ProceedCommand.CanExecute());
                    // What the button runs; its write to the instrument is awaited, so the workflow has recorded the
                    // step before the next one starts (as the window's dispatcher orders it).
                    await ((ServiceDateBaseActivity)step).Finish();
                    break;
                case MultipleChecklistBaseActivity checklists:
                    foreach (var checklistItem in checklists.ChecklistList.SelectMany(c => c.Checklist))
                        checklistItem.Options.First().IsChecked = true;
                    await checklists.Finish();
                    break;
                case ChecklistActivity checklist when step.GetType().GetProperty("TestIsRunning") == null:
                    foreach (var checklistItem in checklist.Checklist.Where(i => i.Options.Any() && !i.Options.Any(o => o.IsChecked)))
                        checklistItem.Options.First().IsChecked = true;
                    await checklist.Finish();
                    break;
                default:
                    // A test step: its buttons run the module's tests (a functional test workflow shows the stirrer test only).
                    var onlyOptional = viewModel.GetType().GetProperty("ShowMandatoryTest")?.GetValue(viewModel) is false;
                    var running = step.GetType().GetProperty("TestIsRunning");
                    foreach (var button in viewModel.GetType().GetProperties().Where(p => p.PropertyType == typeof(DelegateCommand) && p.Name.StartsWith("Run")))
                    {
                        if (onlyOptional && button.Name != "RunStirrerTestAsyncCommand")
                            continue;
                        ((DelegateCommand)button.GetValue(viewModel)).Execute();
                        await Until(() => !(bool)running.GetValue(step));
                    }
                    // Inside a workflow the step awaits its start: the button starts it once the tests are done, then finishes
                    // it (the step of a functional test workflow finishes on the first press).
                    var proceed = ((ChecklistActivityViewModel)viewModel).ProceedCommand;
                    var test = (ChecklistActivity)step;
                    if (test.State == ChecklistActivityState.AwaitingStart)
                    {
                        Assert.True(proceed.CanExecute());
                        proceed.Execute();
                        await Until(() => test.State != ChecklistActivityState.AwaitingStart);
                    }
                    if (test.State != ChecklistActivityState.Finished)
                        await Press(proceed, step);
                    await Until(() => _program.Executor.CurrentActivity != step);
                    break;
            }
            await _program.WaitIdleAsync();
        }

        /// <summary>The view model the shell builds for the activity.</summary>
        private IViewModel ViewModelOf(IActivity activity)
        {
            var viewModel = new ViewModelLocator(_program.Core).ResolveViewModel(activity);
            Assert.NotNull(viewModel);
            return viewModel;
        }

        /// <summary>Presses the button of a step that ends the step, and waits until the executor left the step.</summary>
        private async Task Press(DelegateCommand command, IActivity step)
        {
            Assert.True(command.CanExecute());
            command.Execute();
            await Until(() => _program.Executor.CurrentActivity != step);
            await _program.WaitIdleAsync();
        }

        /// <summary>Runs a test of a step; beforeStart brings about what the instrument is like when the test starts.</summary>
        private async Task<ChecklistActivity> RunStep(string activity, string start, NineFocusTest test, Func<Task> beforeStart = null)
        {
            var step = (ChecklistActivity)await _program.RunActivityAsync(Ns + activity);
            await ProgramHarness.ActivatedAsync(step);
            // The shell finds the step's screen.
            ViewModelOf(step);
            if (beforeStart != null)
                await beforeStart();
            await (Task)step.GetType().GetMethod(start).Invoke(step, new object[] { test });
            var running = step.GetType().GetProperty("TestIsRunning");
            await Until(() => !(bool)running.GetValue(step));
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
