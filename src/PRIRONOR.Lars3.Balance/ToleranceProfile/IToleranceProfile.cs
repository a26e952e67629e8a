using System.Collections.Generic;
using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// A tolerance profile of the balance: its weighing settings, allowed units and calibration.
    /// </summary>
    public interface IToleranceProfile
    {
        ulong Id { get; }

        string Name { get; set; }

        ulong CalibrationId { get; set; }

        bool IsDefault { get; set; }

        IEnumerable<Unit> AllowedUnits { get; set; }

        WeighingSetting WeighingSetting { get; set; }

        bool IsModified { get; }
    }
}
