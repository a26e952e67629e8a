/*
 * Describes draft shield doors with a single door opened by hand. The arrangement and width option
 * are fixed, the percent query always answers 100 without any request, and setting a percent is
 * refused.
 */
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx
{
    public class MxUmxDraftShieldDoors : PRIRONOR.Lars3.Sics.Balance.DraftShieldDoors, ISharedExtension
    {
        public MxUmxDraftShieldDoors(ISicsClient sicsClient) : base(sicsClient)
        {
        }

        public override DraftShieldDoorArrangement DraftShieldDoorArrangement
        {
            get
            {
                return DraftShieldDoorArrangement.OneDoorOpenedManually;
            }
        }

        public override OpeningWidthOptions OpeningWidthOptions
        {
            get
            {
                return OpeningWidthOptions.FullOpeningWidth;
            }
        }

        /// <summary>
        /// Completes synchronously and does not use the client passed to the constructor.
        /// </summary>
        public override Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken)
        {
            //Should always be 100
            return Task.FromResult(100);
        }

        /// <summary>
        /// Always throws InvalidOperationException, which matches OpeningWidthOptions reporting
        /// FullOpeningWidth only.
        /// </summary>
        public override Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken)
        {
            //function is not allowed
            throw new System.InvalidOperationException("Operation not supported");
        }

    }
}
