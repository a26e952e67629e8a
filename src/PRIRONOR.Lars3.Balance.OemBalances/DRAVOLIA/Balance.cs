/*
 * Builds a DRAVOLIA balance condition by asking the balance over the SICS client for its mode, its
 * auto-zero setting and its environment mode, one after another. Inclination and value release are
 * not read; they are set to fixed values. Each setting query is a single-read command whose parser
 * either turns the reply fields into an enum or throws ResponseParsingException.
 */
using PRIRONOR.Lars3.Balance.Adjustment;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.Adjustment.Standard;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Specification;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Sics;
using PRIRONOR.Lars3.Sics.Balance;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRONOR.Lars3.Balance.OemBalances.DRAVOLIA
{
    public abstract class Balance : OemBalances.Balance.Balance
    {
        public Balance(ISicsClient sicsClient, IBalanceModelDecomposer modelDecomposer, IEventNotifier eventNotifier, I14Reader i14Reader, IBuiltInWeights builtInWeights, ICore core)
            : base(sicsClient, modelDecomposer, eventNotifier, i14Reader, builtInWeights, core)
        {
        }

        /// <summary>
        /// The three reads are awaited in turn, so a parsing failure or a cancellation in one stops
        /// the later ones and no condition is returned.
        /// </summary>
        public override async Task<IBalanceCondition> GetBalanceCondition(CancellationToken cancellationToken)
        {
            var balanceMode = await GetBalanceModeAsync(cancellationToken);
            // Inclination is always reported as Ok, whatever the device state.
            const InclinationState inclinationState = InclinationState.Ok;

            var weighingSetting = new WeighingSetting();
            weighingSetting.AutoZero = await new SingleReadCommand<AutoZero>(SicsClient, data =>
            {
                // The reply must have exactly two fields, and only the second one holds the value:
                // a two-field reply with "1" second gives On, while any other field count, or a
                // value other than "0" or "1", throws.
                if (data.Count != 2)
                {
                    throw new ResponseParsingException();
                }

                switch (data[1])
                {
                    case "0":
                        return AutoZero.Off;
                    case "1":
                        return AutoZero.On;
                    default:
                        throw new ResponseParsingException();
                }
            }, "M03").ExecuteAsync(cancellationToken);

            // Value release is fixed to Normal rather than read from the balance.
            weighingSetting.ValueRelease = ValueRelease.Normal;

            weighingSetting.EnvironmentMode = await new SingleReadCommand<EnvironmentMode>(SicsClient, data =>
            {
                if (data.Count != 2)
                {
                    throw new ResponseParsingException();
                }

                // Values "0" to "4" map onto five modes, so "4" gives Ultrastable and "5" throws
                // ResponseParsingException.
                switch (data[1])
                {
                    case "0":
                        return EnvironmentMode.Stable;
                    case "1":
                        return EnvironmentMode.VeryStable;
                    case "2":
                        return EnvironmentMode.Unstable;
                    case "3":
                        return EnvironmentMode.Position;
                    case "4":
                        return EnvironmentMode.Ultrastable;
                    default:
                        throw new ResponseParsingException();
                }
            }, "M02").ExecuteAsync(cancellationToken);

            return new BalanceCondition(balanceMode, inclinationState, null, weighingSetting);
        }

        
    }
}
