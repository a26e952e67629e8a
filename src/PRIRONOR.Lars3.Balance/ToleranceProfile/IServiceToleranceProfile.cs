using PRIRONOR.Lars3.Balance.Weighing;

namespace PRIRONOR.Lars3.Balance.ToleranceProfile
{
    /// <summary>
    /// The tolerance profile the balance uses in service mode.
    /// </summary>
    public interface IServiceToleranceProfile
    {
        WeighingSetting WeighingSetting { get; set; }

        bool IsReadabilityBlocked { get; }

        bool IsModified { get; }
    }
}
