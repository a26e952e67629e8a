using System;

namespace PRIRONOR.Lars3.Sics.Balance
{
    /// <summary>
    /// Production data of a balance (XP0306 and XP0314).
    /// </summary>
    public interface IBalanceProductionInfo
    {
        DateTime ProductionDate { get; }

        string FamilyCluster { get; }
    }
}
