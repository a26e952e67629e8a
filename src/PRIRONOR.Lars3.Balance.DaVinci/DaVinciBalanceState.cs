using PRIRONOR.Lars3.Balance.BaseClasses.TypeData;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.Balance.DaVinci
{
    /// <summary>
    /// What the service record tells about a connected DaVinci balance (Quantos dosing system
    /// included). The Quantos activities add its I14 content to the records they write.
    /// </summary>
    public class DaVinciBalanceState : BalanceState
    {
        public DaVinciBalanceState(ICore core, IBalance balance, IRecordService recordService, IBalanceMaintenanceInfo balanceMaintenanceInfo, IBalanceModelDecomposer modelDecomposer, ITypeDataStore typeDataStore)
            : base(core, balance, recordService, balanceMaintenanceInfo, modelDecomposer, typeDataStore)
        {
        }
    }
}
