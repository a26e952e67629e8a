/*
 * Picks a weight source once, during initialization. For a balance with a terminal, the SIU
 * reading is re-expressed in the display unit fetched at that moment; a balance without a terminal
 * is read through GetCurrentSiWeight. GetCurrentWeight forwards to whichever reader was stored, so
 * it must not be called before OnInitializeAsync has finished.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.WxsWxt.Adjustment.Eccentricity
{
  using System;
  using System.Threading;
  using System.Threading.Tasks;
  using Core;
  using PRIRONOR.Lars3.Balance.Weighing;

  public class EccentricityAdjustmentActivity : PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Eccentricity.EccentricityAdjustmentActivity
  {
    public EccentricityAdjustmentActivity(PRIRONOR.Lars3.Record.IRecordService recordService, IBalance balance, IBalanceModeManager balanceModeManager, PRIRONOR.Lars3.Balance.Weighing.IWeightProvider weightProvider, PRIRONOR.Lars3.Balance.Specification.ITestSpecificationProvider testSpecificationProvider, PRIRONOR.Lars3.ICore core, PRIRONOR.Lars3.IEventNotifier eventNotifier)
      : base(recordService, balance, balanceModeManager, weightProvider, testSpecificationProvider, core, eventNotifier)
    {
    }

    protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
    {
      await base.OnInitializeAsync(cancellationToken);

      // Balance and WeightProvider are cast to their concrete types here and below, so other
      // implementations cause InvalidCastException.
      if (await ((Balance)Balance).HasTerminal(cancellationToken))
      {
        _getCurrentWeight = GetCurrentWeightWithTerminal;
        // The unit is read only here, so later changes to the display unit are not picked up by
        // GetCurrentWeightWithTerminal.
        _displayUnit = await GetDisplayUnitAsync(cancellationToken);
      }
      else
      {
        _getCurrentWeight = GetCurrentWeightWithoutTerminal;
      }
    }

    protected override async Task<IWeightSample> GetCurrentWeight(CancellationToken cancellationToken)
    {
      return await _getCurrentWeight(cancellationToken);
    }

    private async Task<IWeightSample> GetCurrentWeightWithTerminal(CancellationToken cancellationToken)
    {
      IWeightSample weightSample = await ((WeightProvider)WeightProvider).GetCurrentSiuWeight(cancellationToken);
      // Keeps the reading, load range and stability from the sample but labels the result with the
      // stored display unit.
      return new WeightSample(weightSample.Reading, weightSample.LoadRange, weightSample.IsStable, _displayUnit);
    }

    private async Task<IWeightSample> GetCurrentWeightWithoutTerminal(CancellationToken cancellationToken)
    {
      return await WeightProvider.GetCurrentSiWeight(cancellationToken, 500);
    }

    private Unit _displayUnit;

    private GetCurrentWeightDelegate _getCurrentWeight;

    private delegate Task<IWeightSample> GetCurrentWeightDelegate(CancellationToken cancellationToken);
  }
}
