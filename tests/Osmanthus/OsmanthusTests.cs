using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using G5Instrument;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.Connectors.G5EthernetConnector;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Data.HistoryExport;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.HomeActivity;
using PRIRONOR.Lars3.Tests.Harness;
using ServiceInterface;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Osmanthus
{
    /// <summary>
    /// The Osmanthus jobs run through the program: the core connects to a simulated EasyUV over the G5
    /// Ethernet connector, each activity is started by name through the executor and its prompt answered.
    /// The collection keeps the tests that set the static G5 port and data folders from running side by side.
    /// </summary>
    [Collection("G5 instrument")]
    public class OsmanthusTests : IAsyncLifetime, IDisposable
    {
        private const string Ns = "PRIRONOR.Lars3.AnaNewDevices.Osmanthus.";
        private const string Serial = "B123456789";
        private readonly string _root = Path.Combine(Path.GetTempPath(), "OsmanthusTests_" + Guid.NewGuid().ToString("N"));
        private readonly ProgramHarness _program = new ProgramHarness();
        private G5InstrumentSimulator _instrument;

        public async Task InitializeAsync()
        {
            CommonBaseConstants.DataRootPath = Path.Combine(_root, "Data");
            CommonBaseConstants.TempRootPath = Path.Combine(_root, "Temp");

            _instrument = new G5InstrumentSimulator(new InstrumentInfo
            {
                Type = "EasyUV",
                Modules = { new ModuleInfo { Id = 1, Name = "Main", SerialNumber = Serial, SoftwareVersion = "1.0.4" } }
            });
            _instrument.SetProperty("Setup.Device.Serialnumber", Serial);
            _instrument.SetProperty("Setup.Device.OpticalUnitId", "OU00000001");
            _instrument.SetProperty("Statistics.Lamp.Usage", 1250);
            _instrument.SetProperty("Setup.Device.ModelType", "");
            _instrument.SetProperty("Service.LastDate", "2024-03-01 10:00:00");
            _instrument.SetProperty("Service.NextDate", "2025-03-01 10:00:00");
            // Status of the initializations (0 failed, 1 passed, else a warning), of the lid, the barcode reader and the optics.
            _instrument.SetProperty("Status.FilterInitialization", 1);
            _instrument.SetProperty("Status.GratingInitialization", 1);
            _instrument.SetProperty("Status.WavelengthCalibration", 0);
            _instrument.SetProperty("Status.LightSourceInitialization", 2);
            _instrument.SetProperty("Status.Lid", 1);
            _instrument.SetProperty("Status.Barcode", 0);
            _instrument.SetProperty("Status.SampleHolderPosition", "Cell 1");
            _instrument.SetProperty("Status.FilterPosition", 3);
            _instrument.SetProperty("Status.CurrentWavelength", "546.1 nm");
            _instrument.SetProperty("Status.CurrentSampleEnergy", 41250);
            _instrument.SetProperty("Status.CurrentReferenceEnergy", 43010);
            new OsmanthusMethodRunner(_instrument).Attach();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServiceInterfaceSettings.PortOverride = port;
            _instrument.Start(port);

            _program.AddDevice("EasyUV", Serial, "UV/VIS");
            await _program.StartAsync();
            await _program.Core.ConnectAsync(CancellationToken.None, _program.Core.Connectors.OfType<G5EthernetConnector>().Single());
            await _program.WaitIdleAsync();
            Assert.Equal(CoreState.Connected, _program.Core.CoreState);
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

        [Fact]
        public async Task HomeActivityShowsTheInstrumentsStatusOnConnectAndRecordsIt()
        {
            var home = Assert.IsType<HomeActivity>(_program.Executor.CurrentActivity);

            Assert.True(home.IsUpdated);
            Assert.Equal(new DateTime(2025, 3, 1, 10, 0, 0), home.NextServiceDate);
            Assert.Equal(ELidStatus.eLidStatus_Open, home.LidStatus);
            var record = _program.LastRecord;
            Assert.Contains("Base:Connect", record);
            Assert.Contains("Value=\"EasyUV (Status Pass)\"", record);
            Assert.Contains("Key=\"Osmanthus:WavelengthCalibration\" Value=\" (Status Fail)\"", record);
            Assert.Contains("Key=\"Osmanthus:LightSourceInitialization\" Value=\" (Status Warning)\"", record);
            Assert.Contains("Value=\"546.1 nm\"", record);
        }

        [Theory]
        [InlineData("Data.SerialNumberActivity", "Setup.Device.Serialnumber", "B987654321", "B987654321")]
        [InlineData("Data.SetOpticalUnitIdActivity", "Setup.Device.OpticalUnitId", "OU-2024_07", "OU-2024_07")]
        [InlineData("Data.SetUvLampUsageActivity", "Statistics.Lamp.Usage", "1500", 1500)]
        [InlineData("Data.SetVisLampUsageActivity", "Statistics.Lamp.Usage", "320", 320)]
        [InlineData("Data.ResetLampUsageActivity", "Statistics.Lamp.Usage", null, 0)]
        [InlineData("Data.LoadModelTypeActivity", "Setup.Device.ModelType", null, "EasyUV")]
        public async Task DataActivityWritesTheNewValueToTheInstrumentAndRecordsIt(string activity, string property, string newValue, object expected)
        {
            var step = (ModifyDataActivity)await _program.RunActivityAsync(Ns + activity);
            Assert.Equal(ModifyDataState.EditingMainContentRunning, step.State);
            if (newValue != null)
                step.SingleStringProperty.NewValue = newValue;

            await step.Execute();

            Assert.Equal(ExecutorResult.Passed, step.Result);
            Assert.Equal(expected, _instrument.GetProperty(property));
            Assert.Contains("Key=\"Activities:New\" Value=\"" + expected + "\"", _program.LastRecord);
        }

        [Theory]
        [InlineData("CheckList.VisualChecks.VisualChecksActivity", 7)]
        [InlineData("CheckList.Cleaning.CleaningActivity", 0)]
        [InlineData("CheckList.FunctionalChecks.FunctionalChecksActivity", 0)]
        public async Task ChecklistAnsweredPassedIsRecorded(string activity, int items)
        {
            var checklist = (ChecklistActivity)await _program.RunActivityAsync(Ns + activity);
            foreach (var item in checklist.Checklist.Where(i => i.Options.Any()))
                item.Options.First().IsChecked = true;
            Assert.Equal(ChecklistActivityState.ReadyToFinish, checklist.State);
            if (items > 0)
                Assert.Equal(items, checklist.Checklist.Count());

            await checklist.Finish();

            Assert.Equal(ChecklistActivityState.Finished, checklist.State);
            Assert.Equal(ExecutorResult.Passed, checklist.Result);
            Assert.Contains(Ns + activity, _program.LastRecord);
        }

        [Fact]
        public async Task HistoryExportCopiesTheInstrumentsHistoryAndSendsItToDsm()
        {
            var export = (HistoryExportActivity)await _program.RunActivityAsync(Ns + "Data.HistoryExport.HistoryExportActivity");

            await export.GetFile();
            for (var i = 0; i < 100 && export.OsmanthusExecutorState != OsmanthusExecutorState.MethodFinishedState; i++)
                await Task.Delay(50);
            await export.Finish();

            Assert.Equal(ExecutorResult.Passed, export.Result);
            var file = Path.Combine(export.OutputPath, "History_" + Serial + ".csv");
            Assert.Contains("Statistics.Lamp.Usage;1250", File.ReadAllText(file));
            for (var i = 0; i < 100 && _program.Dsm.GetFile("History_File/" + Path.GetFileName(file)) == null; i++)
                await Task.Delay(50);
            Assert.Equal(File.ReadAllBytes(file), _program.Dsm.GetFile("History_File/" + Path.GetFileName(file)));
        }
    }
}
