using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The linearity adjustment of the laboratory balance: XP0622 with the method, as the base
    /// class runs it.
    /// </summary>
    public class LinearityAdjustment : LinearityBaseAdjustment, ISharedExtension
    {
        public LinearityAdjustment(ISicsClient sicsClient, IBalance balance)
            : base(sicsClient, balance)
        {
        }
    }
}
