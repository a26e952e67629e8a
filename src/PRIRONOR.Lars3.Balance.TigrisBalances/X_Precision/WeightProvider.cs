/*
 * Weight provider that answers both GetCurrentWeight overloads with an SI weight read through the
 * base class.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision
{
  public class WeightProvider : PRIRONOR.Lars3.Sics.Balance.WeightProvider
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public WeightProvider(ISicsClient sicsClient) : base(sicsClient)
    { }

    /// <summary>
    /// Returns current weight
    /// </summary>
    public override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
    {
      // When the caller gives no timeout, a value of 500 is passed to the base read.
      return await base.GetCurrentSiWeight(cancellationToken, 500);
    }

    /// <summary>
    /// Returns current weight
    /// </summary>
    public override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken, int timeout)
    {
      return await base.GetCurrentSiWeight(cancellationToken, timeout);
    }
  }
}
