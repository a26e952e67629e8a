/*
 * Adds a StartAsync step that runs the subclass's RunAsync under the shared token. Because it is
 * stored as the current task, CancelAsync awaits it and it cannot overlap another lifecycle step.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Activity
{
    public abstract class StartableActivity : BaseActivity
    {
        public abstract override string Name { get; }

        protected abstract Task RunAsync(CancellationToken cancellationToken);

        public async Task StartAsync()
        {
            // Throws if another lifecycle step is still running.
            CurrentTask = RunAsync(CancellationTokenSource.Token);
            await CurrentTask;
        }
    }
}
