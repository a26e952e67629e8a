/*
 * The pH-meter Balance adds no behaviour of its own: it passes all five constructor dependencies
 * straight to the SICS balance base class and marks itself as a shared extension.
 */
using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

// ReSharper disable once RedundantNameQualifier
namespace PRIRONOR.Lars3.Ana.pHMeter
{
    public class Balance : Sics.Balance.Balance, ISharedExtension
    {
        public Balance(ISicsClient sicsClient, ModelDecomposer modelDecomposer, IEventNotifier eventNotifier,
            BuiltInWeights builtInWeights, ICore core) : base(sicsClient, modelDecomposer, eventNotifier, builtInWeights,
            core)
        {
        }
    }
}
