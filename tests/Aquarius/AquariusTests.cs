using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using G5Instrument;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.Activity.MultipleChecklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Calibration;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.ModifyMultipleData;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.HomeActivity;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.ClosingSteps;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.MainDevice.DataExport;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Data.ServiceTools.CalibrationTestTools;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Workflow.Maintenance.Workflows;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certification.CertificateReport.CreateCertificate;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data.ServiceDate;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data.Aquarius;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector;
using PRIRONOR.Lars3.DirectConnect.v2;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using static PRIRONOR.Lars3.Tests.Harness.ProgramHarness;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.Report.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;
using ServiceInterface;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Aquarius
{
    /// <summary>
    /// The Aquarius jobs run through the program: the core connects to a simulated titrator over the G5 Ethernet
    /// connector; each job is started by name through the executor, and a test step runs its method on the titrator,
    /// which computes the result from the import the program pushed (AquariusMethodRunner).
    /// </summary>
    public abstract class AquariusTestBase : IAsyncLifetime, IDisposable
    {
        protected const string Ns = "PRIRONOR.Lars3.AnaNewDevices.Aquarius.";
        protected const string Serial = "B000000001";
        protected readonly string _root = Path.Combine(Path.GetTempPath(), "AquariusTests_" + Guid.NewGuid().ToString("N"));
        protected G5InstrumentSimulator Instrument;
        protected AquariusMethodRunner Runner;
        protected readonly ProgramHarness Program = new ProgramHarness();

        protected abstract string Model { get; }

        /// <summary>The end state of each test item run (for the failure messages).</summary>
        protected readonly System.Collections.Generic.List<string> States = new System.Collections.Generic.List<string>();

        /// <summary>The modules of the titrator: module info name, serial number, property stem ("Device.X1.").</summary>
        protected abstract (string Name, string Serial, string Stem)[] Modules { get; }

        /// <summary>The counters of the modules ("X1.Counter" under "Device."), all at 7.</summary>
        protected abstract string[] Counters { get; }

        public async Task InitializeAsync()
        {
            CommonBaseConstants.DataRootPath = Path.Combine(_root, "Data");
            CommonBaseConstants.TempRootPath = Path.Combine(_root, "Temp");
            var info = new InstrumentInfo { Name = "Titrator", Type = Model, Family = "G5", Interface = "Ethernet" };
            info.Modules.Add(new ModuleInfo { Id = 1, Name = "Instrument", SerialNumber = Serial, SoftwareVersion = "2.0.0" });
            Instrument = new G5InstrumentSimulator(info);
            Instrument.SetProperty("Setup.Device.InstrumentSNR", Serial);
            Instrument.SetProperty("Setup.Device.InstrumentType", Model);
            Instrument.SetProperty("Setup.Device.InstrumentFW", "2.0.0");
            Instrument.SetProperty("Service.LastDate", DateTime.Today.AddYears(-1));
            Instrument.SetProperty("Service.NextDate", DateTime.Today.AddMonths(1));
            Instrument.SetProperty("Service.Contact", "");
            Instrument.SetProperty("Service.ServiceLife", 30);
            foreach (var (name, serial, stem) in Modules)
            {
                info.Modules.Add(new ModuleInfo { Id = info.Modules.Count + 1, Name = name, SerialNumber = serial, SoftwareVersion = "2.0.1" });
                Instrument.SetProperty("Device." + stem + ".Number", 1);
                Instrument.SetProperty("Device." + stem + "1.SerialNumber", serial);
            }
            if (Modules.Any(module => module.Stem == "Burette"))
                Instrument.SetProperty("Device.Burette1.Volume", 10);
            foreach (var counter in Counters)
                Instrument.SetProperty("Device." + counter, 7);
            Instrument.SetProperty("Setup.Device.TerminalSNR", "TE000001");
            Runner = new AquariusMethodRunner(Instrument).Attach();
            Instrument.MethodDuration = TimeSpan.FromMilliseconds(100);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServiceInterfaceSettings.PortOverride = port;
            Instrument.Start(port);

            Program.AddDevice(Model, Serial, "Titrator");
            await Program.StartAsync();
            await Program.Core.ConnectAsync(CancellationToken.None, Program.Core.Connectors.OfType<G5EthernetConnector>().Single());
            Assert.Equal(CoreState.Connected, Program.Core.CoreState);
            for (var i = 0; i < 200 && !((Program.Executor.CurrentActivity as HomeBaseActivity)?.IsUpdated ?? false); i++)
                await Task.Delay(50);
        }

        public async Task DisposeAsync()
        {
            await Program.Core.Shutdown();
            Program.Dispose();
            Instrument.Dispose();
            ServiceInterfaceSettings.PortOverride = null;
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => Program.Dispose();

        [Fact]
        public void HomeActivityReadsTheTitrator()
        {
            var home = Assert.IsAssignableFrom<HomeBaseActivity>(Program.Executor.CurrentActivity);

            Assert.True(home.IsUpdated);
            Assert.Equal(Model, home.InstrumentInfo.Type);
        }

        /// <summary>Runs every test item of the step's first module and returns the step.</summary>
        protected async Task<ChecklistTestBaseActivity> RunTests(string activity)
        {
            return await RunTests((ChecklistTestBaseActivity)await Program.RunActivityAsync(Ns + activity));
        }

        protected async Task<ChecklistTestBaseActivity> RunTests(ChecklistTestBaseActivity step)
        {
            foreach (var item in step.ChecklistTests.SelectMany(test => test.Checklist).ToList())
            {
                await step.ExecuteTest(item);
                for (var i = 0; i < 600 && !IsEnd(step.ChecklistTestState); i++)
                    await Task.Delay(50);
                States.Add(item.TestType + ": " + step.ChecklistTestState + " " + step.ErrorMessageFromDevice);
            }
            return step;
        }

        private static bool IsEnd(ChecklistTestState state) =>
            state == ChecklistTestState.MethodFinishedState || state == ChecklistTestState.ErrorState || state == ChecklistTestState.ReadingResultError
            || state == ChecklistTestState.MethodCancelledState || state == ChecklistTestState.ExecuteMethodErrorState || state == ChecklistTestState.StartMethodErrorState;

        /// <summary>
        /// Runs a define-modules step with its view model, as the screen does: picks the first type (where the step
        /// asks for one), selects the modules of the types and proceeds.
        /// </summary>
        protected async Task<DefineModulesBaseActivity> DefineModules(string activity, ModuleType type)
        {
            return DefineModules((DefineModulesBaseActivity)await Program.RunActivityAsync(Ns + activity), type);
        }

        protected DefineModulesBaseActivity DefineModules(DefineModulesBaseActivity step, params ModuleType[] types)
        {
            var viewModel = ViewModel<DefineModulesBaseActivityViewModel>(step);
            if (viewModel is SingleModuleDefineModulesBaseActivityViewModel singleModule)
            {
                singleModule.SelectedModuleType = types[0];
                singleModule.ProceedCommand.Execute();
            }
            foreach (var module in step.AquariusDevices.Modules.Where(list => types.Contains(list.ModuleType)).SelectMany(list => list.Items))
                module.IsSelected = true;
            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            return step;
        }

        /// <summary>The view model of a step, built as the shell builds it.</summary>
        protected T ViewModel<T>(IActivity activity) where T : class
        {
            return (T)new ViewModelLocator(Program.Core).ResolveViewModel(activity);
        }

        /// <summary>
        /// Runs a maintenance through its dashboard's view model as its user does: starts each step the dashboard
        /// offers, in turn, answers it (the given modules, a pass, the first option, continue) and finishes the report
        /// once it can.
        /// </summary>
        protected async Task RunMaintenance(WorkflowExecutable workflow, params ModuleType[] modules)
        {
            var dashboard = ViewModel<CertificateReportBaseActivityViewModel>(workflow.DashBoard);
            var started = new HashSet<IWorkflowItem>();
            for (var steps = 0; steps < 100; steps++)
            {
                IWorkflowItem item = null;
                await Until(() => workflow.CanFinish || (item = workflow.Chapters.ToList().Where(chapter => chapter.IsOpen).SelectMany(chapter => chapter.Items)
                    .FirstOrDefault(next => !started.Contains(next) && dashboard.StartItemCommand.CanExecute(next))) != null);
                if (item == null)
                    break;
                started.Add(item);
                dashboard.StartItemCommand.Execute(item);
                await Program.WaitIdleAsync();
                var step = Program.Executor.CurrentActivity;
                await ProgramHarness.ActivatedAsync(step);
                await Answer(step, modules);
                await Program.WaitIdleAsync();
            }
            Assert.True(dashboard.ProceedCommand.CanExecute());
            dashboard.ProceedCommand.Execute();
            await Program.WaitIdleAsync();
        }

        private async Task Answer(IActivity step, ModuleType[] modules)
        {
            switch (step)
            {
                case DefineModulesBaseActivity defineModules:
                    DefineModules(defineModules, modules);
                    break;
                case AnaNewDevices.Aquarius.Data.MainDevice.DataExport.DataExportActivity export:
                    await export.GetData();
                    export.Finish();
                    break;
                case ChecklistTestBaseActivity test:
                    await RunTests(test);
                    foreach (var manual in test.ChecklistTests.Where(t => t.HasManualChecklist).SelectMany(t => t.ManualChecklist.Checklist))
                        manual.Options.First().IsChecked = true;
                    Assert.True(test.CanFinish, test.Name + ": " + string.Join("; ", States));
                    await test.Finish();
                    break;
                case MultipleChecklistBaseActivity checklist:
                    foreach (var item in checklist.ChecklistList.SelectMany(c => c.Checklist))
                        item.Options.First().IsChecked = true;
                    await checklist.Finish();
                    break;
                case DefineNextStepsBaseActivity nextSteps:
                    nextSteps.Checklist.Single(item => ((DefineNextStepsItem)item).RelatedEnumResult == NextStepResult.Continue).Options.First().IsChecked = true;
                    await nextSteps.Finish();
                    break;
                case ChecklistActivity checklist:
                    foreach (var item in checklist.Checklist)
                        item.Options.First().IsChecked = true;
                    await checklist.Finish();
                    break;
                case ServiceDateBaseActivity serviceDate:
                    serviceDate.SelectedFrequency = ServiceDateFrequency.InSixMonths;
                    await serviceDate.Finish();
                    break;
                case ModifyMultipleDataActivity data:
                    await data.Execute();
                    break;
                case ClosingStepsBaseActivity closingSteps:
                    closingSteps.Proceed();
                    await Until(() => closingSteps.State == ClosingStepsActivityState.Started);
                    closingSteps.Proceed();
                    break;
                case AnaNewDevicesCreateCertificateBaseActivity createReport:
                    await createReport.ProceedAsync();
                    await createReport.ProceedAsync();
                    break;
                default:
                    throw new InvalidOperationException("No answer for " + step.GetType().FullName);
            }
        }

        /// <summary>The report the program filed in DSM for the titrator, under the document type.</summary>
        protected string FiledReport(string documentType)
        {
            var filed = Program.Dsm.GetServiceEvents(Program.Customer.Id, Serial).SingleOrDefault(e => e.EventName == documentType);
            return filed == null ? null : System.Text.Encoding.UTF8.GetString(Program.Dsm.GetFile(filed.File));
        }

        [Fact]
        public async Task LoadModelTypeWritesTheModelOfTheDsmRecord()
        {
            Instrument.SetProperty("Setup.Device.InstrumentType", "");
            var step = (ModifyDataActivity)await Program.RunActivityAsync(Ns + "Data.ModelType.LoadModelTypeActivity");
            var viewModel = ViewModel<ModifyDataActivityViewModel>(step);

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await Until(() => step.State == ModifyDataState.Finished || step.State == ModifyDataState.Error);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(Model, Instrument.GetProperty("Setup.Device.InstrumentType"));
            Assert.Contains("LoadModelTypeActivity", Program.LastRecord);
        }

        /// <summary>A multimeter and a resistor adapter box in the calibration tool files.</summary>
        protected static void SaveCalibrationTools()
        {
            var tools = new CalibrationToolsDataList();
            tools.MultiMeterDataList.List.Add(new MultiMeterData(new MultiMeterDataRecord { MultiMeterRecord = new MultiMeterRecord { SerialNumber = "DMM-1", Model = "DMM", Supplier = "Maker" } }));
            tools.MultiMeterDataList.Save();
            tools.ResistorBoxDataList.List.Add(new ResistorBoxData(new ResistorBoxDataRecord { ResistorBoxRecord = new ResistorBoxRecord { SerialNumber = "RB-1" } }));
            tools.ResistorBoxDataList.Save();
        }
    }

    /// <summary>
    /// The volumetric titrator (EVA V3 with a dDrive and burette, a dSens sensor and a dPump).
    /// </summary>
    [Collection("G5 instrument")]
    public class AquariusTests : AquariusTestBase
    {
        protected override string Model => "EVA V3";

        protected override (string Name, string Serial, string Stem)[] Modules => new[]
        {
            ("dDrive", "DD000001", "DDrive"), ("Burette", "BU000001", "Burette"), ("Sensor", "DS000001", "Sensor"), ("Pump", "DP000001", "Pump")
        };

        protected override string[] Counters => new[]
        {
            "DDrive1.PistonStrokeCounter", "DDrive1.PistonBlockedCounter", "DDrive1.PistonMotorCounter", "DDrive1.ValveMoveCounter",
            "DDrive1.ValveBlockedCounter", "DDrive1.PistonStrokeCounterHighTemp", "Burette1.ValveMoveCounter", "Burette1.ValveBlockedCounter",
            "Burette1.PistonStrokeCounter", "Burette1.PistonBlockedCounter", "Pump1.PumpCounter", "Pump1.DrainCounter", "Pump1.PumpTime",
            "Pump1.DrainTime", "Pump1.PumpMaxTime", "Pump1.DrainMaxTime"
        };

        [Theory]
        [InlineData("Test.TerminalV2.TerminalV2TestActivity", "SANTiEVAFTTERM")]
        [InlineData("Test.TerminalV2.SingleModule.TerminalV2TestActivity", "SANTiEVAFTTERM")]
        [InlineData("Test.Burette.BuretteTestActivity", "SANTiBurFTRFID SANTiBurFTRNSS")]
        [InlineData("Test.Burette.Workflow.BuretteWorkflowTestActivity", "SANTiBurFTRFID SANTiBurFTRNSS")]
        [InlineData("Test.DDriveV2.DDriveV2TestActivity", "SANTidDrFTMP SANTidDrFTPF SANTidDrFTRFID SANTidDrFTPS SANTidDrFTLOCK")]
        [InlineData("Test.DPumpV2.DPumpV2TestActivity", "SANTidPKFTpd")]
        [InlineData("Adjustment.DDrive.PistonForceV2.PistonForceV2AdjustmentActivity", "SANTidDrAdjPF")]
        public async Task TestStepRunsItsMethodsOnTheTitrator(string activity, string methods)
        {
            var step = await RunTests(activity);

            Assert.Equal(methods.Split(' '), Runner.MethodsRun);
            Assert.True(step.ChecklistTests.First().Checklist.All(item => item.Result == ExecutorResult.Passed), string.Join("; ", States));
        }

        /// <summary>A method that returns its log with its result keeps both files, and the test is judged by its result.</summary>
        [Fact]
        public async Task MethodWithSeveralResultFilesKeepsEachOfThem()
        {
            Runner.LoggingMethods.Add("SANTidPKFTpd");

            var step = await RunTests("Test.DPumpV2.DPumpV2TestActivity");

            var item = step.ChecklistTests.First().Checklist.First();
            Assert.Equal(ExecutorResult.Passed, item.Result);
            Assert.Equal(new[] { "Log_SANTidPKFTpd.xml", "Result_SANTidPKFTpd.xml" }, Directory.GetFiles(Path.Combine(CommonBaseConstants.CertificateTempPath, item.TestType.ToString()))
                .Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public async Task PistonForceOutOfLimitsFails()
        {
            Runner.Deviation = 0.5;

            var step = await RunTests("Test.DDriveV2.DDriveV2TestActivity");

            Assert.Equal(ExecutorResult.Failed, step.ChecklistTests.First().Checklist.Single(i => i.TestType == AnaNewDevices.Aquarius.BaseClasses.Data.AquariusTest.PistonForce).Result);
        }

        [Fact]
        public async Task DSensCalibrationMeasuresTheThreeBaseVoltages()
        {
            SaveCalibrationTools();
            var step = (CalibrationBaseActivity)await Program.RunActivityAsync(Ns + "Calibration.DSens.DSensCalibrationActivity");
            step.CalibrationToolsDataList.MultiMeterDataList.SelectedItem = step.CalibrationToolsDataList.MultiMeterDataList.List.First();
            step.CalibrationToolsDataList.ResistorBoxDataList.SelectedItem = step.CalibrationToolsDataList.ResistorBoxDataList.List.First();
            await step.Proceed();

            await RunTests(step);

            Assert.Equal(new[] { "SANTidSeCePolC" }, Runner.MethodsRun);
            Assert.Equal(ExecutorResult.Passed, step.ChecklistTests.First().Checklist.First().Result);
            Assert.Equal(new[] { "-2000", "0", "2000" }, Runner.Imports["SANTidSeCePolC"].Descendants("param")
                .Where(p => (string)p.Attribute("name") == "polarization_value").Select(p => p.Value));
            var calibration = (CalibrationChecklistTest)step.ChecklistTests.First();
            await Until(() => calibration.OpenResultFileCommand.CanExecute());
            Assert.True(File.Exists(calibration.ResultFileFullPath));
        }

        [Theory]
        [InlineData("Checklist.Cleaning.Burette.BuretteCleaningActivity")]
        [InlineData("Checklist.Cleaning.DDrive.DDriveCleaningActivity")]
        [InlineData("Checklist.Cleaning.DPump.DPumpCleaningActivity")]
        public async Task ChecklistAnsweredIsPassed(string activity)
        {
            var checklist = (MultipleChecklistBaseActivity)await Program.RunActivityAsync(Ns + activity);
            foreach (var item in checklist.ChecklistList.SelectMany(c => c.Checklist))
                item.Options.First().IsChecked = true;

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
        }

        [Theory]
        [InlineData("Data.Burette.SerialNumber.SerialNumberActivity", "Device.Burette1.SerialNumber", "BU000002")]
        [InlineData("Data.DDrive.SerialNumber.SerialNumberActivity", "Device.DDrive1.SerialNumber", "DD000002")]
        [InlineData("Data.Burette.SetCounters.SetCountersActivity", "Device.Burette1.ValveMoveCounter", "0")]
        [InlineData("Workflow.Maintenance.SetCounters.DDrive.WorkflowSetCountersActivity", "Device.DDrive1.PistonStrokeCounter", "0")]
        [InlineData("Workflow.Maintenance.SetCounters.DPump.WorkflowSetCountersActivity", "Device.Pump1.PumpCounter", "0")]
        public async Task DataStepWritesTheValueToTheTitrator(string activity, string property, string value)
        {
            var step = (ModifyMultipleDataActivity)await Program.RunActivityAsync(Ns + activity);
            step.PropertiesToModify.First().List.First().NewValue = value;

            await step.Execute();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(value, Convert.ToString(Instrument.GetProperty(property), System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>The volume is picked from the list the screen offers; the titrator stores its number of mL.</summary>
        [Fact]
        public async Task SetVolumeWritesThePickedVolume()
        {
            var step = (ModifyMultipleDataActivity)await Program.RunActivityAsync(Ns + "Data.Burette.SetVolume.SetVolumeActivity");
            var viewModel = ViewModel<ModifyMultipleDataActivityViewModel>(step);
            var volume = (SingleEnumDeviceProperty)viewModel.PropertiesToModify.Single().List.Single();
            volume.NewSelectedValue = volume.EnumList.Single(item => item.Equals(BuretteVolume.FiveML));

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await Until(() => step.State == ModifyMultipleDataState.ReadyToFinish || step.State == ModifyMultipleDataState.Error);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal("5", Convert.ToString(Instrument.GetProperty("Device.Burette1.Volume"), System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The burette and dDrive tests end with items the technician checks by hand: the answers are kept, so the test
        /// can be finished, and a failed item fails it.
        /// </summary>
        [Theory]
        [InlineData("Test.Burette.BuretteTestActivity")]
        [InlineData("Test.DDriveV2.DDriveV2TestActivity")]
        public async Task ManualChecklistAnswersCountInTheResult(string activity)
        {
            var step = await RunTests(activity);
            var viewModel = ViewModel<ChecklistTestBaseActivityViewModel>(step);
            var manual = step.ChecklistTests.Single().ManualChecklist.Checklist;
            foreach (var item in manual)
                item.Options.First().IsChecked = true;
            manual.Last().Options.Single(option => option.RelatedResult == ExecutorResult.Failed).IsChecked = true;

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await Program.WaitIdleAsync();

            Assert.Equal(ExecutorResult.Failed, step.Result);
        }

        [Theory]
        [InlineData("Data.ServiceProvider.ServiceProviderActivity")]
        [InlineData("Data.MainDevice.MainboardExchange.MainboardExchangeActivity")]
        public async Task DataStepIsPassed(string activity)
        {
            var step = (ModifyMultipleDataActivity)await Program.RunActivityAsync(Ns + activity);

            await step.Execute();

            Assert.Equal(ExecutorResult.Passed, step.Result);
        }

        [Fact]
        public async Task ServiceDateWritesTheNextServiceDate()
        {
            var step = (ServiceDateBaseActivity)await Program.RunActivityAsync(Ns + "Data.ServiceDate.ServiceDateActivity");
            await ProgramHarness.ActivatedAsync(step);
            var viewModel = ViewModel<ServiceDateBaseActivityViewModel>(step);
            viewModel.NextServiceDate = DateTime.Today;
            viewModel.SelectedFrequency = ServiceDateFrequency.InSixMonths;

            Assert.True(viewModel.ProceedCommand.CanExecute());
            viewModel.ProceedCommand.Execute();
            await Until(() => step.State == ServiceDateActivityState.Finished || step.State == ServiceDateActivityState.ErrorState);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(DateTime.Today.AddMonths(6), ((DateTime)Instrument.GetProperty("Service.NextDate")).Date);
            Assert.Equal((DateTime.Today.AddMonths(6) - DateTime.Today).Days, Instrument.GetProperty("Service.ServiceLife"));
        }

        /// <summary>
        /// The data export, started from its screen, reads the modules, counters and service dates of the titrator and
        /// writes them to the workbook the screen offers to open.
        /// </summary>
        [Fact]
        public async Task DataExportWritesCountersAndServiceDatesToItsWorkbook()
        {
            var step = (DataExportActivity)await Program.RunActivityAsync(Ns + "Data.MainDevice.DataExport.DataExportActivity");
            var viewModel = ViewModel<DataExportActivityViewModel>(step);
            await Until(() => viewModel.GetDataCommand.CanExecute());

            viewModel.GetDataCommand.Execute();
            await Until(() => viewModel.OpenResultFileCommand.CanExecute());
            viewModel.ProceedCommand.Execute();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            using (var workbook = new OfficeOpenXml.ExcelPackage(new FileInfo(step.ResultFileFullPath)))
            {
                var sheet = workbook.Workbook.Worksheets["Lars export"];
                var rows = Enumerable.Range(1, sheet.Dimension.End.Row)
                    .Select(row => Enumerable.Range(1, 6).Select(column => sheet.Cells[row, column].Text).ToArray()).ToList();
                Assert.Contains(rows, row => row.Contains("DD000001"));
                Assert.Contains(rows, row => row[0] == LocalizationManager.Translate("Aquarius:PistonStroke") && row[1] == "7");
                Assert.Contains(rows, row => row[0] == LocalizationManager.Translate("Aquarius:NextServiceDate") && row[1] == DateTime.Today.AddMonths(1).ToShortDateString());
            }
        }

        [Fact]
        public async Task SoftwareUpdateLoadsThePackage()
        {
            var package = Path.Combine(_root, "Aquarius_2.1.0.bin");
            Directory.CreateDirectory(_root);
            File.WriteAllBytes(package, new byte[] { 1, 2, 3 });
            var step = (AnaNewDevices.Aquarius.BaseClasses.Data.SwUpdate.SwUpdateActivity)await Program.RunActivityAsync(Ns + "BaseClasses.Data.SwUpdate.SwUpdateActivity");
            step.FileName = package;
            step.OpenFile(package);

            step.Proceed();
            step.Proceed();
            for (var i = 0; i < 100 && Instrument.Info.Modules[0].SoftwareVersion == "2.0.0"; i++)
                await Task.Delay(50);

            Assert.Equal("2.1.0", Instrument.Info.Modules[0].SoftwareVersion);
            Assert.Equal(LoadSoftwareState.AwaitingFinishLoadFile, step.State);
        }

        /// <summary>
        /// The preventive maintenance of the titrator with its dDrive and two dPumps runs through all its chapters (tests
        /// as found, visual checks, cleaning, tests as left, adjustments, counters, service date) to its report, which the
        /// program files in DSM with both dPumps.
        /// </summary>
        [Fact]
        public async Task PreventiveMaintenanceRunsToItsReport()
        {
            Program.User.Grant(ServiceTools.LarsGerMaintenanceII, "ApplicationSettings/Application/View1/ServiceDocument113");
            Program.User.SignatureFile = "Signature.png";
            Instrument.SetProperty("Device.DDrive1.PistonForceAdjustment", 0.0);
            Instrument.SetProperty("Device.DDrive1.SpindleCompensationAdjustment", 0.0);
            AddSecondModule("Pump", "DP000002");
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + "Workflow.Maintenance.MaintenanceReport.MaintenanceReportExecutable");

            await RunMaintenance(workflow, ModuleType.Eva, ModuleType.DDrive, ModuleType.DPump);

            Assert.Equal(ExecutorResult.Passed, workflow.Result);
            Assert.Contains("SANTidDrFTPS", Runner.MethodsRun);
            Assert.All(States, state => Assert.Contains(": " + ChecklistTestState.MethodFinishedState + " ", state));
            Assert.Equal("0", Convert.ToString(Instrument.GetProperty("Device.DDrive1.PistonStrokeCounter")));
            Assert.Equal("0", Convert.ToString(Instrument.GetProperty("Device.Pump1.PumpCounter")));
            Assert.Equal((DateTime.Today.AddMonths(6) - DateTime.Today).Days, Instrument.GetProperty("Service.ServiceLife"));
            var report = FiledReport("Maintenance");
            Assert.Contains("DD000001", report);
            Assert.Contains("DP000001", report);
            Assert.Contains("DP000002", report);
        }

        /// <summary>A second module of the type on the titrator ("Device.X2."), its counters at 7.</summary>
        private void AddSecondModule(string stem, string serial)
        {
            Instrument.SetProperty("Device." + stem + ".Number", 2);
            Instrument.SetProperty("Device." + stem + "2.SerialNumber", serial);
            foreach (var counter in Counters.Where(counter => counter.StartsWith(stem + "1.")))
                Instrument.SetProperty("Device." + counter.Replace(stem + "1.", stem + "2."), 7);
        }

        /// <summary>
        /// With two dPumps, each one's section of the maintenance report shows its own results: the second one fails its
        /// fill and drain test, the first one passes it.
        /// </summary>
        [Fact]
        public async Task MaintenanceReportShowsEachPumpWithItsOwnResults()
        {
            Program.User.Grant(ServiceTools.LarsGerMaintenanceII, "ApplicationSettings/Application/View1/ServiceDocument113");
            Program.User.SignatureFile = "Signature.png";
            Instrument.SetProperty("Device.DDrive1.PistonForceAdjustment", 0.0);
            Instrument.SetProperty("Device.DDrive1.SpindleCompensationAdjustment", 0.0);
            AddSecondModule("Pump", "DP000002");
            Runner.FailingMethods.Add("SANTidPKFTpd DP000002");
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + "Workflow.Maintenance.MaintenanceReport.MaintenanceReportExecutable");

            await RunMaintenance(workflow, ModuleType.Eva, ModuleType.DDrive, ModuleType.DPump);

            var sections = System.Xml.Linq.XDocument.Parse(FiledReport("Maintenance")).Descendants("Section").ToList();
            foreach (var (serial, result) in new[] { ("DP000001", "Passed"), ("DP000002", "Failed") })
                Assert.Equal(result, (string)sections.Single(s => ((string)s.Attribute("Label")).EndsWith(serial)).Descendants().Single(row => (string)row.Attribute("Key") == "2").Attribute("Column1"));
        }

        /// <summary>
        /// A single-module maintenance runs on the module of the chosen type only: the titrator's other modules, which
        /// DSM lists in its system (so that the overview selects them), are left out. Its report, filed in DSM, holds the
        /// results of the module's test.
        /// </summary>
        [Fact]
        public async Task SingleModuleMaintenanceRunsOnTheChosenModuleOnly()
        {
            Program.User.Grant(ServiceTools.LarsGerMaintenanceII, "ApplicationSettings/Application/View1/ServiceDocument113");
            Program.User.SignatureFile = "Signature.png";
            Program.Dsm.Devices.Single(device => device.SerialNumber == Serial).SystemName = Serial;
            foreach (var (name, serial, _) in Modules)
                Program.Dsm.AddDevice(Program.Customer, serial, "Accessories", name, systemName: Serial);
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + "Workflow.SingleModule.Maintenance.Report.MaintenanceReport.MaintenanceReportExecutable");

            await RunMaintenance(workflow, ModuleType.DPump);

            Assert.Equal(ExecutorResult.Passed, workflow.Result);
            Assert.Equal(new[] { "SANTidPKFTpd" }, Runner.MethodsRun.Distinct());
            Assert.Equal("0", Convert.ToString(Instrument.GetProperty("Device.Pump1.PumpCounter")));
            Assert.Equal("7", Convert.ToString(Instrument.GetProperty("Device.DDrive1.PistonStrokeCounter")));
            var report = FiledReport("Maintenance");
            Assert.Contains("Column1=\"Fill and drain test successful\" Column2=\"Passed\"", report);
            Assert.DoesNotContain("DD000001", report);
        }

        /// <summary>Without the user right for maintenance reports, a maintenance offers no step and can only be finished.</summary>
        [Fact]
        public async Task MaintenanceWithoutUserRightsOffersNoStep()
        {
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + "Workflow.SingleModule.Maintenance.Report.MaintenanceReport.MaintenanceReportExecutable");
            var dashboard = ViewModel<CertificateReportBaseActivityViewModel>(workflow.DashBoard);
            await Until(() => ((CertificateReportBaseActivity)workflow.DashBoard).HasNoUserRights);

            Assert.Empty(workflow.Chapters);
            Assert.True(dashboard.ProceedCommand.CanExecute());
        }

        /// <summary>A failed step fails its maintenance chapter, also a step that is not mandatory.</summary>
        [Fact]
        public void AFailedStepFailsTheMaintenanceChapter()
        {
            var chapter = new AquariusMaintenanceChapter();
            chapter.AddItem(new CertificateActivityWorkflowItem(Program.Core, typeof(AnaNewDevices.Aquarius.Data.ServiceDate.ServiceDateActivity), chapter, ExecutorResult.Passed));
            chapter.AddItem(new CertificateActivityWorkflowItem(Program.Core, typeof(AnaNewDevices.Aquarius.Workflow.Maintenance.WearAndSpareParts.WearAndSparePartsActivity), chapter, ExecutorResult.Failed) { IsMandatory = false });

            Assert.Equal(ExecutorResult.Failed, chapter.Result);
        }

        [Theory]
        [InlineData("Workflow.Maintenance.DefineModules.DefineModulesActivity")]
        [InlineData("Workflow.SingleModule.Maintenance.Report.DefineModules.DefineModulesActivity")]
        [InlineData("Workflow.SingleModule.FunctionalTest.Report.DefineModules.DefineModulesActivity")]
        public async Task DefiningModulesRecordsTheChosenModule(string activity)
        {
            var step = await DefineModules(activity, ModuleType.DDrive);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Contains("DD000001", Program.LastRecord);
        }
    }

    /// <summary>
    /// The coulometric titrator (EVA C3 with a generator electrode on a coulometer board, a dSens sensor and a dPump).
    /// </summary>
    [Collection("G5 instrument")]
    public class AquariusCoulometricTests : AquariusTestBase
    {
        protected override string Model => "EVA C3";

        protected override (string Name, string Serial, string Stem)[] Modules => new[]
        {
            ("Generator Electrode", "GE000001", "CoulometerElectrode"), ("Coulometer Board", "CB000001", "CoulometerBoard"),
            ("Sensor", "DS000001", "Sensor"), ("Pump", "DP000001", "Pump")
        };

        protected override string[] Counters => new[]
        {
            "CoulometerBoard1.TotalConsumption", "CoulometerBoard1.ActiveTime", "CoulometerElectrode1.TotalConsumption", "CoulometerElectrode1.ActiveTime",
            "Pump1.PumpCounter", "Pump1.DrainCounter", "Pump1.PumpTime", "Pump1.DrainTime", "Pump1.PumpMaxTime", "Pump1.DrainMaxTime"
        };

        [Fact]
        public void TheCoulometricHomeIsShown()
        {
            Assert.IsType<AnaNewDevices.Aquarius.Coulometric.HomeActivity.HomeActivity>(Program.Executor.CurrentActivity);
        }

        [Theory]
        [InlineData("Coulometric.Adjustment.GeneratorInterface.GeneratorInterfaceAdjustmentActivity", "SANTiCouAdjGen")]
        [InlineData("Coulometric.Test.GeneratorElectrode.SingleModule.GeneratorElectrodeTestSingleModuleActivity", "SANTiCouFTGen SANTiCouFTEle")]
        [InlineData("Coulometric.Test.GeneratorElectrode.GeneratorElectrodeTestActivity", "SANTiCouFTGen SANTiCouFTEle")]
        public async Task TestStepRunsItsMethodsOnTheTitrator(string activity, string methods)
        {
            var step = await RunTests(activity);

            Assert.Equal(methods.Split(' '), Runner.MethodsRun);
            Assert.True(step.ChecklistTests.First().Checklist.All(item => item.Result == ExecutorResult.Passed), string.Join("; ", States));
        }

        /// <summary>
        /// The generator interface is adjusted at each generator current the program asks for; a titrator whose current is
        /// off by more than the adjustment tolerance fails the adjustment.
        /// </summary>
        [Fact]
        public async Task GeneratorInterfaceOffItsToleranceFailsTheAdjustment()
        {
            Runner.Deviation = 0.5;

            var step = await RunTests("Coulometric.Adjustment.GeneratorInterface.GeneratorInterfaceAdjustmentActivity");

            Assert.Equal(ExecutorResult.Failed, step.ChecklistTests.First().Checklist.Single().Result);
            Assert.Equal(5, Runner.Imports["SANTiCouAdjGen"].Descendants("param").Count(p => (string)p.Attribute("name") == "generator_current_mode"));
        }

        /// <summary>The electrode check has no limits: a failed communication or signal check fails it.</summary>
        [Fact]
        public async Task FailedElectrodeCheckFailsOnlyThatTest()
        {
            Runner.FailingMethods.Add("SANTiCouFTEle");

            var step = await RunTests("Coulometric.Test.GeneratorElectrode.SingleModule.GeneratorElectrodeTestSingleModuleActivity");

            Assert.Equal(new[] { ExecutorResult.Passed, ExecutorResult.Failed }, step.ChecklistTests.First().Checklist.Select(item => item.Result));
        }

        [Fact]
        public async Task GeneratorInterfaceCalibrationMeasuresWithTheMultimeter()
        {
            SaveCalibrationTools();
            var step = (CalibrationBaseActivity)await Program.RunActivityAsync(Ns + "Coulometric.Calibration.GeneratorInterface.GeneratorInterfaceCalibrationActivity");
            step.CalibrationToolsDataList.MultiMeterDataList.SelectedItem = step.CalibrationToolsDataList.MultiMeterDataList.List.First();
            await step.Proceed();

            await RunTests(step);

            Assert.Equal(new[] { "SANTiCouCeGen" }, Runner.MethodsRun);
            Assert.Equal(ExecutorResult.Passed, step.ChecklistTests.First().Checklist.First().Result);
        }

        [Theory]
        [InlineData("Coulometric.Checklist.Cleaning.GeneratorElectrode.GeneratorElectrodeCleaningActivity")]
        [InlineData("Coulometric.Checklist.VisualChecks.GeneratorElectrode.GeneratorElectrodeVisualChecksActivity")]
        public async Task ChecklistAnsweredIsPassed(string activity)
        {
            var checklist = (MultipleChecklistBaseActivity)await Program.RunActivityAsync(Ns + activity);
            foreach (var item in checklist.ChecklistList.SelectMany(c => c.Checklist))
                item.Options.First().IsChecked = true;

            await checklist.Finish();

            Assert.Equal(ExecutorResult.Passed, checklist.Result);
        }

        [Theory]
        [InlineData("Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules.DefineModulesActivity", ModuleType.GeneratorElectrode, "GE000001")]
        [InlineData("Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.DefineModulesActivity", ModuleType.GeneratorElectrode, "GE000001")]
        public async Task DefiningModulesRecordsTheChosenModule(string activity, ModuleType type, string serial)
        {
            var step = await DefineModules(activity, type);

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Contains(serial, Program.LastRecord);
        }

        /// <summary>The single-module functional test: define the electrode, then test it in the workflow.</summary>
        [Fact]
        public async Task GeneratorElectrodeFunctionalTestTestsTheDefinedElectrode()
        {
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + "Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.GeneratorElectrodeFunctionalTestExecutable");
            var items = workflow.Chapters[0].Items;

            workflow.StartItem(items[0]);
            await Program.WaitIdleAsync();
            DefineModules((DefineModulesBaseActivity)Program.Executor.CurrentActivity, ModuleType.GeneratorElectrode);
            await Program.WaitIdleAsync();
            workflow.StartItem(items[1]);
            await Program.WaitIdleAsync();
            var test = await RunTests((ChecklistTestBaseActivity)Program.Executor.CurrentActivity);
            await test.Finish();
            await Program.WaitIdleAsync();

            Assert.Equal(new[] { "SANTiCouFTGen", "SANTiCouFTEle" }, Runner.MethodsRun);
            Assert.Equal(new[] { ExecutorResult.Passed, ExecutorResult.Passed }, items.Select(item => item.Result));
            Assert.Equal("GE000001", Runner.Imports["SANTiCouFTEle"].Descendants("param").First(p => ((string)p.Attribute("name")).EndsWith("snr")).Value);
        }

        /// <summary>
        /// MiraCal calibrates over direct connect: it identifies the titrator, orders a calibration, and collects the
        /// result the titrator computed once the test has run.
        /// </summary>
        [Theory]
        [InlineData("SANTidSeCePolC", "dmm_value")]
        [InlineData("SANTiCouCeGen", "sequence_main_result")]
        public async Task MiraCalOrdersACalibrationAndCollectsItsResult(string method, string resultField)
        {
            SaveCalibrationTools();
            var step = (DirectConnectBaseActivity)await Program.RunActivityAsync(Ns + "Coulometric.DirectConnect.DirectConnectMiraCalActivity");
            var server = (DirectConnectServerV2)Program.Resolve<IDirectConnectServerV2>();

            var device = await server.CallAsync(service => service.GetConnectedDeviceObject());
            var order = new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<TestOrder ID=\"7\" TestName=\"" + method + "\" />"));
            var accepted = await server.CallAsync(service => service.SendTestOrder(new TestOrderMessage { TestOrderStream = order }));
            MiracalMessageReply results = null;
            for (var i = 0; i < 300 && (results == null || results.Header.StatusCode == DirectConnectBaseService.StatusTestRunning); i++)
            {
                await Task.Delay(50);
                results = await server.CallAsync(service => service.GetTestResults(new MiracalTestResultMessageInput { TestOrderID = "7" }));
            }
            step.Finish();

            Assert.Equal(Serial, device.SerialNumber);
            Assert.Equal(DirectConnectBaseService.StatusOk, accepted.replyObject.StatusCode);
            Assert.Equal(DirectConnectBaseService.StatusOk, results.Header.StatusCode);
            Assert.Contains(resultField, new StreamReader(results.DataStream).ReadToEnd());
            Assert.Equal(new[] { method }, Runner.MethodsRun);
            Assert.Equal(ExecutorResult.Passed, step.Result);
        }

        [Theory]
        [InlineData("Coulometric.Workflow.Calibration.GeneratorElectrode.GeneratorInterfaceCalibration.GeneratorInterfaceCalibrationExecutable",
            "Coulometric.Workflow.Calibration.GeneratorElectrode.DefineModules.DefineModulesActivity")]
        [InlineData("Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.GeneratorElectrodeFunctionalTest.GeneratorElectrodeFunctionalTestExecutable",
            "Coulometric.Workflow.SingleModule.FunctionalTest.GeneratorElectrode.DefineModules.DefineModulesActivity")]
        [InlineData("Coulometric.Workflow.Calibration.DSens.DSensCalibration.DSensCalibrationExecutable", "Calibration.DSens.DSensCalibrationActivity")]
        public async Task WorkflowStartsWithItsFirstStep(string executable, string firstStep)
        {
            var workflow = (WorkflowExecutable)await Program.RunExecutableAsync(Ns + executable);

            Assert.Equal(Program.Core.GetActivityDisplayName(Ns + firstStep), workflow.Chapters[0].Items[0].Name);
        }
    }
}
