using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Sics.Balance;

namespace PRIRONOR.Lars3.Balance.OemBalances
{
    /// <summary>
    /// The state of an OEM balance its home activity shows: what every balance reports, written
    /// as a record on connect and disconnect.
    /// </summary>
    public class OemBalanceState : BalanceState
    {
        public OemBalanceState(ICore core, IBalance balance, IRecordService recordService, IBalanceMaintenanceInfo balanceMaintenanceInfo,
            IBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore)
            : base(core, balance, recordService, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
        {
        }
    }
}
