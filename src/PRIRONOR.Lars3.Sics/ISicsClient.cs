using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Sends SICS commands to a balance and hands every reply line to the command that is waiting
    /// for it. Commands run one at a time.
    /// </summary>
    public interface ISicsClient
    {
        /// <summary>
        /// Sends the request line of the command and, when <paramref name="wait"/> is set, passes
        /// the reply lines to it until it reports <see cref="State.Finished"/>. Errors the command
        /// raises while reading a reply reach the caller.
        /// </summary>
        Task ExecuteCommandAsync(SicsCommand command, CancellationToken cancellationToken, bool requiresExclusiveAccess = false,
            bool useInterlock = false, bool wait = true, bool requiresLogon = false);

        /// <summary>
        /// Sends a command without arguments and returns the first value of its final reply
        /// converted to <typeparamref name="T"/> (default when the reply carries no value).
        /// </summary>
        Task<T> ExecuteSingleReadCommand<T>(string command, bool requiresExclusiveAccess, CancellationToken cancellationToken);
    }
}
