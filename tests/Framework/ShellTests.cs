using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Peripherals.Ql3PumpModule.PressureDisplay;
using PRIRONOR.Lars3.Shell;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Tests.Harness;
using Ql3Pump;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Framework
{
    /// <summary>
    /// The shell's jobs at the view-model level (021): the connect screen the shell starts first,
    /// built as the shell builds it, loading a device offline or connecting through a connector it
    /// configured, the view model the shell finds for a job, and the running tools it shows.
    /// </summary>
    [Collection(SicsBalanceCollection.Name)]
    public class ShellTests : SicsBalanceTestBase
    {
        /// <summary>The connect screen, started by name and its view model found as the shell does.</summary>
        private async Task<ConnectActivityViewModel> ConnectScreenAsync()
        {
            var connect = await _h.RunActivityAsync(typeof(ConnectActivity).FullName);
            return (ConnectActivityViewModel)new ViewModelLocator(_h.Core).ResolveViewModel(connect);
        }

        [Fact]
        public async Task ConnectScreenLoadsAnInstrumentOfTheDsmWithoutHardware()
        {
            _h = new ProgramHarness();
            var cellula = _h.AddDevice("Cellula");
            var photometer = _h.AddDevice("EasyUV");
            await _h.StartAsync();
            var screen = await ConnectScreenAsync();

            screen.LoadOfflineCommand.Execute();
            Assert.Equal(CoreState.IdentifyingDevice, _h.Core.CoreState);
            // The shell asks which record to load: with no connection, every instrument of the DSM.
            var request = new IdentificationRequestViewModel(_h.Core, _h.Program.DsmService);
            await request.Initialize();
            Assert.Equal(new[] { cellula, photometer }.Select(d => d.SerialNumber).OrderBy(s => s), request.Devices.Select(d => d.SerialNumber).OrderBy(s => s));

            await _h.Core.ConfirmDeviceIdentification(request.Devices.Single(d => d.SerialNumber == cellula.SerialNumber));
            await _h.WaitIdleAsync();
            Assert.Equal(CoreState.Disconnected, _h.Core.CoreState);
            Assert.Equal("Cellula", _h.Core.Context.DeviceInfo.Name);
            Assert.Same(cellula, _h.Core.Context.DsmDevice);
        }

        [Fact]
        public async Task ConnectScreenConnectsThroughTheLanConnectorWithTheHostAndPortEntered()
        {
            Serve();
            _h = new ProgramHarness();
            AddBalance();
            await _h.StartAsync();
            var screen = await ConnectScreenAsync();

            screen.SelectedConnector = screen.Connectors.OfType<LanSicsConnector>().Single();
            var lan = Assert.IsType<LanSicsConfiguration>(screen.Configuration);
            lan.Host = _server.Host;
            lan.Port = _server.Port;
            screen.ConnectCommand.Execute(screen.SelectedConnector);
            await WaitForAsync(() => !screen.IsConnecting, "connected");

            Assert.Null(screen.ErrorMessage);
            Assert.Equal(CoreState.Connected, _h.Core.CoreState);
            Assert.Equal(_balance.Settings.SerialNumber, _h.Core.Context.DsmDevice.SerialNumber);
        }

        [Fact]
        public async Task ToolStartedFromTheMenuRunsForTheShellToShowAndShowsThePumpPressure()
        {
            var pump = new SimulatedQl3Pump();
            using var server = new Ql3PumpServer(pump);
            server.Start();
            _h = new ProgramHarness();
            _h.AddDevice(pump.Settings.Model, pump.Settings.SerialNumber, "Pump");
            await _h.StartAsync();
            var lan = (LanSicsConfiguration)_h.Core.Connectors.OfType<LanSicsConnector>().Single().Configuration;
            lan.Host = server.Host;
            lan.Port = server.Port;
            await _h.Core.ConnectAsync(CancellationToken.None, _h.Core.Connectors.OfType<LanSicsConnector>().Single());
            await _h.WaitIdleAsync();
            // The pump holds 0.3 bar (set point and start, as its pump test sets them).
            pump.Handle("XM0045 0 10 0.3");
            pump.Handle("XM0046 0 1");

            // The shell lists the device's tools in its miscellaneous menu group and starts one by its type.
            ICoreManager shell = _h.Core;
            await shell.StartToolAsync(Assert.Single(shell.Context.DeviceInfo.ToolInfos).Type);

            var display = Assert.IsType<PressureDisplay>(Assert.Single(shell.RunningTools));
            await WaitForAsync(() => display.State == PressureDisplayState.DisplayingPressure
                && decimal.TryParse(display.CurrentPressure, NumberStyles.Any, CultureInfo.CurrentCulture, out var bar) && bar == 0.3m, "pressure");
            // The pump goes away: the display shows it offline, without a pressure.
            server.Stop();
            await WaitForAsync(() => display.State == PressureDisplayState.Offline && display.CurrentPressure == null, "offline");
            await Task.Delay(1500);
            Assert.Equal(PressureDisplayState.Offline, display.State);
            shell.StopTool(display.GetType().FullName);
            Assert.Empty(shell.RunningTools);
        }
    }
}
