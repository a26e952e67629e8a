using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Sics
{
    /// <summary>
    /// Groups of SICS commands that a balance only accepts after they have been unlocked.
    /// </summary>
    public enum CommandSet
    {
        Service = 1,
        Xp = 2,
        Type4 = 4,
        BalanceErrorWarningInformationQuery = 5
    }

    /// <summary>
    /// The processor side of a SICS client: unlocks command sets for the current connection.
    /// </summary>
    public interface ISicsProcessor
    {
        /// <summary>
        /// Unlocks a command set with the unlock command <see cref="SicsProcessor.UnlockCommandCode"/>.
        /// Throws when the balance refuses it, e.g. a CommandFailedException while the balance has
        /// to be switched manually.
        /// </summary>
        Task UnlockCommandSet(CancellationToken cancellationToken, CommandSet commandSet);
    }
}
