using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.TypeData
{
  /// <summary>
  /// Type data of the modular Tigris balances: the weighing bridge and the terminal data sets, as
  /// the base activity loads them for a modular balance.
  /// </summary>
  public class TypeDataActivity : TypeDataBaseActivity
  {
    public TypeDataActivity(IBalanceInfo balanceInfo, IBalance balance, IBalanceModeManager balanceModeManager,
      IBalanceModelDecomposer decomposer, ITypeDataStore typeDataStore, ITypeDataBaseLoader typeDataLoader,
      IEventNotifier eventNotifier, IRecordService recordService)
      : base(balanceInfo, balance, balanceModeManager, decomposer, typeDataStore, typeDataLoader, eventNotifier, recordService)
    {
    }
  }
}
