/*
 * Runs the user-driven external sensitivity adjustment of the analyzer over a SICS client, and
 * reads the adjustment weight the instrument expects. Execute sends one XP0603 list command. Its
 * streamed replies go to OnNewResponse, which turns each weight reading into the State inherited
 * from UserSensitivityAdjustmentBase. GetAdjustmentWeightAsync is a separate M19 read that
 * ExternalUserSensitivityAdjustmentActivity calls when it activates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.ExternalUser
{
    public class ExternalUserSensitivityAdjustment
        : UserSensitivityAdjustmentBase
        , IExtUserSensitivityAdjustment
        , ISharedExtension
    {
        private readonly ISicsClient _sicsClient;

        public ExternalUserSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
            : base(balance, balanceModeManager)
        {
            _sicsClient = sicsClient;
        }

        public override async Task Execute(CancellationToken cancellationToken)
        {
            // 180000 ms is three minutes for the whole exchange. The two arguments are the
            // externally defined weight selector and ReferenceWeight in grams.
            await new ListReadCommand(_sicsClient, OnNewResponse, "XP0603") { TimeoutMs = 180000 }
                .AddArgument(SensitivityAdjustmentWeight.ExternallyDefined)
                .AddArgument(ReferenceWeight.Gram)
                .ExecuteAsync(cancellationToken);
        }

        protected override void OnNewResponse(IReadOnlyList<string> data)
        {
            // Every reply must carry exactly one field. Anything else aborts parsing with
            // ResponseParsingException.
            if (data.Count != 1)
            {
                throw new ResponseParsingException();
            }

            // "B" and "A" replies carry no weight, so they leave State unchanged.
            if (data[0] == "B" || data[0] == "A")
            {
                return;
            }

            // Other values are parsed as a weight in invariant culture. A reading whose Gram is
            // exactly 0 maps to SensitivityWeightRemoved, and any other value, even a tiny or
            // negative one, maps to SensitivityWeightApplied.
            var responseWeight = Weight.FromString(data[0], CultureInfo.InvariantCulture);
			State = responseWeight.Gram == 0M ? SensitivityAdjustmentState.SensitivityWeightRemoved : SensitivityAdjustmentState.SensitivityWeightApplied;
        }

        public override bool HasResult
        {
            get { return false; }
        }

        /// <summary>
        /// Sends M19 and needs a three-field reply. Field 1 is parsed as a decimal with
        /// NumberStyles.Any in invariant culture, and field 2 becomes the unit, so fields 1 and 2
        /// of "200.00" and "g" give 200.00 in the unit that "g" converts to. Any exception,
        /// including cancellation or a malformed reply, yields null instead of being thrown.
        /// </summary>
        public async Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken)
        {
            try
            {
                var weightCommand = new SingleReadCommand<Weight>
                (
                    _sicsClient,
                    (data) =>
                    {
                        if (data.Count != 3)
                        {
                            throw new ResponseParsingException();
                        }
                        return new Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture), data[2].ToUnit());
                    },
                    "M19"
                );

                return await weightCommand.ExecuteAsync(cancellationToken);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
