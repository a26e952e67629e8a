using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.Adjustment.Linearity.General
{
    /// <summary>
    /// Reads the linearity adjustment setting the balance keeps in block 7 of XP1700.
    /// </summary>
    public interface IXp1700Command
    {
        /// <summary>
        /// The value read by the last GetXp1700SettingBlock7.
        /// </summary>
        int Block7Setting { get; }

        Task GetXp1700SettingBlock7(CancellationToken cancellationToken);
    }
}
