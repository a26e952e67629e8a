using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.HE
{
    /// <summary>
    /// State of an HE moisture analyzer: the moisture analyzer state, under its own type so that
    /// the HE home activity takes it in place of the base state.
    /// </summary>
    public class HEBalanceState : MoistureAnalyzerBalanceState
    {
        public HEBalanceState(PRIRONOR.Lars3.ICore core, IBalance balance, IBalanceStatistics balanceStatistics,
            IRecordService recordService, IBuiltInWeights builtInWeights,
            IBalanceMaintenanceInfo balanceMaintenanceInfo,
            IModularBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore, IModularBalance modularBalance)
            : base(core, balance, balanceStatistics, recordService, builtInWeights, balanceMaintenanceInfo, modelDecomposer, typeDataStore, modularBalance)
        {
        }
    }
}
