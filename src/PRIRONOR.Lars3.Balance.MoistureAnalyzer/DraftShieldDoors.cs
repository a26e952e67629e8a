/*
 * Describes a balance without draft shield doors: arrangement and width options report None,
 * reading the opening width always gives 0, and setting it sends nothing to the device.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer
{
    public class DraftShieldDoors : Sics.Balance.DraftShieldDoors, ISharedExtension
    {
        public DraftShieldDoors(ISicsClient sicsClient) : base(sicsClient)
        {
        }

        public override DraftShieldDoorArrangement DraftShieldDoorArrangement
        {
            get { return DraftShieldDoorArrangement.None; }
        }

        public override OpeningWidthOptions OpeningWidthOptions
        {
            get { return OpeningWidthOptions.None; }
        }

        public override Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken)
        {
            // Not supported with none door
            return Task.FromResult(0);
        }

        /// <summary>
        /// Returns a completed task, so callers awaiting it see no error for any percent value.
        /// </summary>
        public override Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken)
        {
            // Not supported with none door
            return Task.FromResult(0);
        }
    }
}
