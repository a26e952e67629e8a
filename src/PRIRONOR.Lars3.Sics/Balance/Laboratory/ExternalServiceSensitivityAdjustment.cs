using PRIRONOR.Lars3.Balance;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;

namespace PRIRONOR.Lars3.Sics.Balance.Laboratory
{
    /// <summary>
    /// The sensitivity adjustment of the laboratory balance with an external weight in service
    /// mode: XP0624 with the reference weight in gram. The balance reports each step as
    /// "XP0624 B step kind unit weight correction" (read by the base class) and ends with
    /// "XP0624 A".
    /// </summary>
    public class ExternalServiceSensitivityAdjustment : SicsServiceSensitivityAdjustmentBase, IExtServiceSensitivityAdjustment
    {
        public ExternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(sicsClient, balance, balanceModeManager)
        {
        }

        /// <summary>
        /// The operator loads and unloads the weight during the command.
        /// </summary>
        protected override void AddArguments(SicsCommand command)
        {
            command.AddArgument(ReferenceWeight.Gram);
        }
    }
}
