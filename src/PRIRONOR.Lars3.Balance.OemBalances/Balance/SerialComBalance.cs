/*
 * Concrete Balance that adds no members and passes all its dependencies unchanged to the base
 * constructor, so it behaves exactly like Balance.
 */
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances.Balance
{
    public class SerialComBalance : Balance
    {
        public SerialComBalance(
            Sics.ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, 
			IEventNotifier eventNotifier, I14Reader i14Reader,
            IBuiltInWeights builtInWeights,
            ICore core) 
            : base(sicsClient,
                   modelDecomposer, 
                   eventNotifier, i14Reader,
                   builtInWeights
                   ,core)
        {
        }
    }
}
