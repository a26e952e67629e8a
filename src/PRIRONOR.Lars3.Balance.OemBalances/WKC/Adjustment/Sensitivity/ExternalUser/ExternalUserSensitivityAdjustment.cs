/*
 * Wires the shared external-user sensitivity adjustment to this balance family by passing the SICS
 * client, balance and mode manager to the base class, which holds all the behavior.
 */
using JetBrains.Annotations;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Sensitivity.ExternalUser;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.WKC.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustment
        : ExternalUserSensitivityBaseAdjustment
            , IExternalUserSensitivityAdjustment
    {
        private readonly ISicsClient _sicsClient;

        public ExternalUserSensitivityAdjustment(
            [NotNull] ISicsClient sicsClient,
            [NotNull] IBalance balance,
            [NotNull] IBalanceModeManager balanceModeManager)
            : base(sicsClient, balance, balanceModeManager)
        {
            _sicsClient = sicsClient;
        }
    }
}
