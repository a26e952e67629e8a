/*
 * Gives the DRAVOLIA balance its own type that also implements ISharedExtension, while all
 * weighing behaviour comes from the base class.
 */
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    /// <summary>
    /// Serial-port variant that adds nothing to Balance.
    /// </summary>
    public class SerialComBalance : Balance, ISharedExtension
    {
        /// <summary>
        /// Passes all six dependencies to the base constructor in the same order, with no checks of
        /// its own.
        /// </summary>
        public SerialComBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, I14Reader i14Reader, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, i14Reader, builtInWeights, core)
        {
        }
    }
}
