/*
 * Sends one status command per terminal self-test over the SICS client, allowing each up to five
 * minutes to answer. Each method returns the command's task without awaiting it, so any exception
 * from the command reaches whoever awaits that task. TerminalTestActivity.RunTest turns those
 * exceptions into item statuses.
 */
namespace PRIRONOR.Lars3.Balance.MarcoPolo.Juno.TerminalTest
{
    using PRIRONOR.Lars3.Sics;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class TerminalTest : ISharedExtension
    {
        private readonly Sics.ISicsClient _sicsClient;

        public TerminalTest(Sics.ISicsClient sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public Task RunBrightnessTestAsync(CancellationToken cancellationToken)
        {
            // TimeSpan.FromMinutes(5) converts to 300,000 ms, set on each command; every test
            // method here uses the same limit.
            var command = new StatusCommand(_sicsClient, "XU0016") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }

        public Task RunTouchAndDisplayTestAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(_sicsClient, "XU0015") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }

        public Task RunSoundTestAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(_sicsClient, "XU0017") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }

        public Task RunKeyLedTestAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(_sicsClient, "XU0019") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }

        public Task RunStatusLightTestAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(_sicsClient, "XU0014") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }

        public Task RunBackLitTestAsync(CancellationToken cancellationToken)
        {
            var command = new StatusCommand(_sicsClient, "XU0020") { TimeoutMs = (int)TimeSpan.FromMinutes(5).TotalMilliseconds };
            return command.ExecuteAsync(cancellationToken);
        }
    }
}
