using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The motorized draft shield of the laboratory balance: left, right and top door, opened and
    /// closed with WS (see the base class); the opening width in percent is M37.
    /// </summary>
    public class LaboratoryDraftShieldDoors : DraftShieldDoors, ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public LaboratoryDraftShieldDoors(ISicsClient sicsClient)
            : base(sicsClient)
        {
            _sicsClient = sicsClient;
        }

        public override DraftShieldDoorArrangement DraftShieldDoorArrangement => DraftShieldDoorArrangement.LeftRightTop;

        public override OpeningWidthOptions OpeningWidthOptions => OpeningWidthOptions.OpeningPercentage;

        public override Task<int> GetOpeningWidthPercent(CancellationToken cancellationToken)
        {
            return new SingleIntReadCommand(_sicsClient, "M37").ExecuteAsync(cancellationToken, true);
        }

        public override Task SetOpeningWidthPercent(int percent, CancellationToken cancellationToken)
        {
            return new StatusCommand(_sicsClient, "M37").AddArgument(percent).ExecuteAsync(cancellationToken, true);
        }
    }
}
