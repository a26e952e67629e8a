using System;

namespace PRIRONOR.Lars3.Sics.Balance
{
    public class BalanceProductionInfo : IBalanceProductionInfo
    {
        public DateTime ProductionDate { get; set; }

        public string FamilyCluster { get; set; }
    }
}
