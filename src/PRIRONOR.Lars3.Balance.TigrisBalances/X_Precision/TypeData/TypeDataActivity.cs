using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.TypeData
{
  /// <summary>
  /// Type data of the X precision balances: modular like the other Tigris balances; the bridge and
  /// terminal models come from the family's model decomposer.
  /// </summary>
  public class TypeDataActivity : TigrisBalances.TypeData.TypeDataActivity
  {
    public TypeDataActivity(IBalanceInfo balanceInfo, IBalance balance, IBalanceModeManager balanceModeManager,
      IBalanceModelDecomposer decomposer, ITypeDataStore typeDataStore, ITypeDataBaseLoader typeDataLoader,
      IEventNotifier eventNotifier, IRecordService recordService)
      : base(balanceInfo, balance, balanceModeManager, decomposer, typeDataStore, typeDataLoader, eventNotifier, recordService)
    {
    }
  }
}
