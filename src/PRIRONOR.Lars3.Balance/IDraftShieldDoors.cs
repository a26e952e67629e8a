using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance
{
    /// <summary>
    /// The motorized draft shield doors of a balance.
    /// </summary>
    public interface IDraftShieldDoors
    {
        DraftShieldDoorArrangement DraftShieldDoorArrangement { get; }

        OpeningWidthOptions OpeningWidthOptions { get; }

        bool CanOpenDoorsIndividually { get; }

        Task Open(DraftShieldDoor door, CancellationToken cancellationToken);

        Task Close(DraftShieldDoor door, CancellationToken cancellationToken);

        Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken);

        Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken);
    }
}
