using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CheckweigherSimulation;
using PRIRONOR.Lars3.Checkweigher;
using PRIRONOR.Lars3.Checkweigher.Backup;
using PRIRONOR.Lars3.Checkweigher.Calibration;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Tests.Harness;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Checkweigher
{
    /// <summary>
    /// The checkweigher jobs through the program: the connector screen (started by name before any
    /// device is loaded) connects the core to a simulated checkweigher over its command interface and
    /// its file area (the local demo installation), then each activity runs through the executor.
    /// </summary>
    public class CheckweigherTests : IAsyncLifetime, IDisposable
    {
        private const string Ns = "PRIRONOR.Lars3.Checkweigher.";
        private static readonly string MiraCal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Synerex Alnolor\Lars III", "MiraCal");
        private readonly ProgramHarness _h = new ProgramHarness();
        private SimulatedCheckweigher _checkweigher;
        private CheckweigherServer _server;

        public async Task InitializeAsync()
        {
            // The service login codes are built with the program's own shared secret.
            var secret = (string)typeof(Authenticator).GetField("CWP", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            var serial = "CW" + new Random().Next(10000000, 99999999);
            _checkweigher = new SimulatedCheckweigher(new SimulatedCheckweigherSettings { SerialNumber = serial, ServiceSecret = secret });
            _server = new CheckweigherServer(_checkweigher);
            _server.Start();
            _h.AddDevice("C3570", serial, "Checkweigher");
            _h.User.SkillList.Add("81000180");
            await _h.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _h.Core.Shutdown();
            _server.Dispose();
            _h.Dispose();
            Directory.Delete(_checkweigher.Settings.FileRoot, true);
        }

        /// <summary>Run also when InitializeAsync threw (then xUnit skips DisposeAsync): the program leaves the others' way.</summary>
        public void Dispose() => _h.Dispose();

        private async Task ConnectAsync()
        {
            var screen = (CheckweigherConnectorActivity)await _h.RunActivityAsync(Ns + "CheckweigherConnectorActivity");
            screen.Configuration.LocalFilePath = _checkweigher.Settings.FileRoot;
            screen.Configuration.UseLocalDemo = true;
            screen.Configuration.Host = _server.Host;
            await screen.Connect();
            await _h.WaitIdleAsync();
        }

        [Fact]
        public async Task ConnectorScreenConnectsAndLogsTheTechnicianIn()
        {
            await ConnectAsync();

            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            Assert.Equal(_h.User.DisplayName, _checkweigher.LoggedInUser);
            Assert.Equal("Service2", _checkweigher.AccessLevel);
            Assert.IsType<PRIRONOR.Lars3.Checkweigher.Home.HomeActivity>(_h.Executor.CurrentActivity);
        }

        [Fact]
        public async Task TechnicianWithoutCheckweigherSkillIsNotLoggedIn()
        {
            _h.User.SkillList.Clear();
            await Assert.ThrowsAnyAsync<Exception>(ConnectAsync);

            Assert.NotEqual(CoreState.Connected, _h.Core.CoreState);
            Assert.Contains("PREPARE", _checkweigher.ReceivedCommands);
            Assert.DoesNotContain("LOGIN", _checkweigher.ReceivedCommands);
        }

        [Fact]
        public async Task CalibrationSendsTheOrderAndFetchesTheResultTheDeviceMeasured()
        {
            await ConnectAsync();
            var calibration = (CalibrationActivity)await _h.RunActivityAsync(Ns + "Calibration.CalibrationActivity");
            Assert.Equal(CalibrationActivityState.NoOrder, calibration.State);
            await calibration.CreateFakeOrder();
            calibration.Finish();
            await _h.WaitIdleAsync();

            calibration = (CalibrationActivity)await _h.RunActivityAsync(Ns + "Calibration.CalibrationActivity");
            Assert.Equal(CalibrationActivityState.OrderReady, calibration.State);
            await calibration.TransferOrder();
            Assert.Equal(calibration.Calibration.Order.OrderId, _checkweigher.ActiveOrderId);
            await calibration.TransferResults();

            Assert.Equal(CalibrationActivityState.ResultsTransferred, calibration.State);
            Assert.Equal(calibration.Calibration.Order.OrderId, calibration.Calibration.Result.OrderId);
            // Lane 2 reads 400 ppm high: 500 g test weight -> 500.2 g.
            Assert.Contains("<Measured>500.2</Measured>", File.ReadAllText(Path.Combine(MiraCal, "Results", calibration.Calibration.Result.FileName)));
            Assert.Null(_checkweigher.ActiveOrderId);
            Assert.Empty(_checkweigher.Results);
            calibration.Finish();
        }

        [Fact]
        public async Task ExpiredOrderIsNotSentAndIsDeletedOnFinish()
        {
            await ConnectAsync();
            var order = Path.Combine(MiraCal, "Orders", "old_" + _checkweigher.Settings.SerialNumber + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(order));
            File.WriteAllText(order, "<MiraCalOrder>\n<Meta>\n<Now>" + DateTime.Now.AddDays(-11).ToString("s") + "</Now>\n<OrderId>old</OrderId>\n<SerialNumberOfDevice>"
                + _checkweigher.Settings.SerialNumber + "</SerialNumberOfDevice>\n</Meta>\n</MiraCalOrder>");

            var calibration = (CalibrationActivity)await _h.RunActivityAsync(Ns + "Calibration.CalibrationActivity");
            Assert.Equal(CalibrationActivityState.OrderExpired, calibration.State);
            await Assert.ThrowsAsync<InvalidOperationException>(calibration.TransferOrder);
            calibration.Finish();

            Assert.False(File.Exists(order));
            Assert.DoesNotContain("MIRACALORDER", _checkweigher.ReceivedCommands);
        }

        [Fact]
        public async Task BackupStoresTheDeviceBackupInDsmAndRestoreDownloadsAndWritesItBack()
        {
            await ConnectAsync();

            var backup = (BackupActivity)await _h.RunActivityAsync(Ns + "Backup.BackupActivity");
            // The shell finds and builds the screen's view model, whose sorted list is a WPF collection view that
            // does not load here: the backup runs as its Proceed command runs it.
            var screen = Assert.ThrowsAny<Exception>(() => new ViewModelLocator(_h.Core).ResolveViewModel(backup));
            Assert.Contains(typeof(BackupActivityViewModel).FullName, screen.InnerException.Message);
            Assert.True(backup.Backups.Single().Selected);
            await backup.Backup();
            Assert.Equal(BackupActivityState.StoringSucceeded, backup.State);
            Assert.Equal(Status.Stored, backup.Backups.Single().Status);
            var stored = _h.Dsm.FilePaths.Single(p => p.StartsWith("Backups/" + _checkweigher.Settings.SerialNumber));
            Assert.Equal("LARS: Backup", _h.Dsm.GetServiceEvents(_h.Customer.Id, _checkweigher.Settings.SerialNumber).Single().EventName);
            backup.Finish();
            await _h.WaitIdleAsync();
            // Made on another PC: only the DSM holds the backup, so Restore downloads it first.
            foreach (var local in Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Path.GetFileName(stored), SearchOption.AllDirectories))
                File.Delete(local);

            var restore = (RestoreActivity)await _h.RunActivityAsync(Ns + "Backup.RestoreActivity");
            var restoreScreen = (RestoreActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(restore);
            Assert.False(restoreScreen.RestoreCommand.CanExecute());
            restoreScreen.SelectedItem = restoreScreen.ThisVisitItems.Single();
            Assert.False(restoreScreen.SelectedItem.IsDownloaded);
            Press(restoreScreen.RestoreCommand);
            await ProgramHarness.Until(() => restore.State != RestoreActivityState.Ready && restore.State != RestoreActivityState.Restoring);

            Assert.Equal(RestoreActivityState.RestoringSucceeded, restore.State);
            var restored = _checkweigher.FullPath("DBbackup/FIFO_C");
            Assert.Contains(_checkweigher.Settings.SerialNumber, File.ReadAllText(Path.Combine(restored, "Settings.xml")));
            Assert.False(File.Exists(Path.Combine(restored, "metadata.xml")));
            Assert.EndsWith(Path.GetFileName(stored), restoreScreen.SelectedItem.LocalFile);
            Press(restoreScreen.FinishCommand);
            await _h.WaitIdleAsync();
            Assert.NotSame(restore, _h.Executor.CurrentActivity);
        }

        /// <summary>Clicks the command's button: it must be enabled.</summary>
        private static void Press(Prism.Commands.DelegateCommand command)
        {
            Assert.True(command.CanExecute());
            command.Execute();
        }

        [Fact]
        public async Task RestoreOfABackupThatIsNotHereFailsAndWritesNothing()
        {
            await ConnectAsync();
            var restore = (RestoreActivity)await _h.RunActivityAsync(Ns + "Backup.RestoreActivity");

            var unknown = new RestoreItem { Created = DateTime.Now, LocalFile = Path.Combine(_checkweigher.Settings.FileRoot, "missing.zip") };
            await Assert.ThrowsAnyAsync<IOException>(() => restore.RestoreToDevice(unknown));

            Assert.Equal(RestoreActivityState.RestoringFailed, restore.State);
            Assert.False(Directory.Exists(_checkweigher.FullPath("DBbackup/FIFO_C")));
        }
    }
}
