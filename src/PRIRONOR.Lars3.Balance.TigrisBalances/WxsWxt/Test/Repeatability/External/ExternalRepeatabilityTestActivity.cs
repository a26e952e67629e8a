/*
 * Supplies weight readings to an external repeatability test and chooses during initialization how
 * they are read. After base initialization, it asks the balance whether a terminal is present and
 * stores the matching reader in a delegate that every GetCurrentWeight call uses.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Repeatability.External;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Test.Repeatability.External
{
  public class ExternalRepeatabilityTestActivity : ExternalRepeatabilityBaseTestActivity
  {
    public ExternalRepeatabilityTestActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, IWeightProvider weightProvider, Specification.ITestSpecificationProvider testSpecificationProvider, ICore core)
      : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider, core)
    {
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync(cancellationToken);
      // GetCurrentWeight must not be called before this runs, because the delegate field stays
      // null until here.
      if (await ((Balance)Balance).HasTerminal(cancellationToken))
        _getCurrentWeight = GetCurrentWeightWithTerminal;
      else
        _getCurrentWeight = GetCurrentWeightWithoutTerminal;
    }

    protected override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
    {
      return await _getCurrentWeight(cancellationToken); 
    }

    private async Task<IWeightSample> GetCurrentWeightWithTerminal(CancellationToken cancellationToken)
    {
      // With a terminal, the reading comes from the SIU call on the concrete WeightProvider, so
      // the provider must be that type.
      return await ((WeightProvider)WeightProvider).GetCurrentSiuWeight(cancellationToken); 
    }

    private async Task<IWeightSample> GetCurrentWeightWithoutTerminal(CancellationToken cancellationToken)
    {
      // Without a terminal, the SI weight call on the interface is used, with 500 as its second
      // argument.
      return await WeightProvider.GetCurrentSiWeight(cancellationToken, 500); 
    }

    private GetCurrentWeightDelegate _getCurrentWeight;

    private delegate Task<IWeightSample> GetCurrentWeightDelegate(CancellationToken cancellationToken);
  }
}
