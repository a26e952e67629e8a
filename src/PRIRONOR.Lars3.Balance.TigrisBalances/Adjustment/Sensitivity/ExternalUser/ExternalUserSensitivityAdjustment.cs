/*
 * Runs a user sensitivity adjustment with an external weight over a SICS client. Execute sends
 * "M13", and OnNewResponse turns each single-field response into State. GetAdjustmentWeightAsync
 * separately queries the adjustment weight with "M19". HasResult always returns false.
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

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalUser
{
	public class ExternalUserSensitivityAdjustment : UserSensitivityAdjustmentBase, IExtUserSensitivityAdjustment
	{
		private readonly ISicsClient _sicsClient;

		public ExternalUserSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
			: base(balance, balanceModeManager)
		{
			_sicsClient = sicsClient;
		}

		public async override Task Execute(CancellationToken cancellationToken)
		{
			await _sicsClient.ExecuteSingleReadCommand<bool>("M13", true, cancellationToken);
		}

		protected override void OnNewResponse(IReadOnlyList<string> data)
		{
			// Responses here must have exactly one field; any other count is a parse error.
			if (data.Count != 1)
				throw new ResponseParsingException();
			
			// The markers "B" and "A" leave State unchanged. Any other field must parse as a
			// weight: zero grams gives WaitingForConfirmation, and a value such as 50 g gives
			// ContinueTest.
			if (data[0] == "B" || data[0] == "A")
				return;

			var weight = Weight.FromString(data[0], CultureInfo.InvariantCulture);
			State = weight.Gram == decimal.Zero ? SensitivityAdjustmentState.WaitingForConfirmation : SensitivityAdjustmentState.ContinueTest;
		}

		public override bool HasResult
		{
			get { return false; }
		}

		public async Task<Weight> GetAdjustmentWeightAsync(CancellationToken cancellationToken)
		{
			// Any exception in this block becomes a null return, including cancellation and parse
			// errors. Callers must therefore check for null rather than catch.
			try
			{
				var command = new SingleReadCommand<Weight>(_sicsClient,
					delegate(IReadOnlyList<string> data)
					{
						if (data.Count != 3)
							throw new ResponseParsingException();

						// Expects three fields. The second is parsed with invariant culture as the
						// amount, and the third is converted to the unit.
						return new Weight(decimal.Parse(data[1], NumberStyles.Any, CultureInfo.InvariantCulture), UnitMethods.ToUnit(data[2]));
					}, "M19");

				return await command.ExecuteAsync(cancellationToken, ignoreErrors: true);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
