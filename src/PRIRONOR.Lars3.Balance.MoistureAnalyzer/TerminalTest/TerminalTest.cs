namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.TerminalTest
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Sics;

    /// <summary>
    /// Runs the terminal tests of a moisture analyzer, one XU command each, as the Juno terminal
    /// test does: the terminal runs the test with the user and answers "A" when it passed. The
    /// buzzer, screen and backlight tests use the Juno commands of the same tests (XU0017 sound,
    /// XU0015 touch and display, XU0016 brightness); the touch adjustment (XU0018) and the mass
    /// storage device test (XU0021) have codes of their own. Each waits up to five minutes.
    /// </summary>
    public class TerminalTest : ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public TerminalTest(ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public Task RunTouchAdjustmentAsync(CancellationToken cancellationToken)
        {
            return RunAsync("XU0018", cancellationToken);
        }

        public Task RunBuzzerTestAsync(CancellationToken cancellationToken)
        {
            return RunAsync("XU0017", cancellationToken);
        }

        public Task RunScreenTestAsync(CancellationToken cancellationToken)
        {
            return RunAsync("XU0015", cancellationToken);
        }

        public Task RunBacklightTestAsync(CancellationToken cancellationToken)
        {
            return RunAsync("XU0016", cancellationToken);
        }

        public Task RunMassStorageDeviceAsync(CancellationToken cancellationToken)
        {
            return RunAsync("XU0021", cancellationToken);
        }

        private Task RunAsync(string command, CancellationToken cancellationToken)
        {
            return new StatusCommand(_sicsClient, command) { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds }.ExecuteAsync(cancellationToken);
        }
    }
}
