using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The device of the laboratory balances of the Balance device info (e.g. XPR205): a modular
    /// balance over SICS. The balance families with their own balance class list their own
    /// namespace instead of this one.
    /// </summary>
    public class LaboratoryBalance : ModularBalance, ISharedExtension
    {
        public LaboratoryBalance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights, core)
        {
        }
    }
}
