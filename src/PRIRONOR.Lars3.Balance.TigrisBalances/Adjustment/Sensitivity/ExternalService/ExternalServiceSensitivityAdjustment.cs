/*
 * Runs an external-weight service sensitivity adjustment over a SICS client. Execute sends the
 * "M12" command. OnNewResponse turns the fields of each balance response into the shared State,
 * which tells the activity whether to wait for confirmation or continue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.ExternalServiceSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.TigrisBalances.Adjustment.Sensitivity.ExternalService
{
	public class ExternalServiceSensitivityAdjustment : ServiceSensitivityAdjustmentBase, IExtServiceSensitivityAdjustment
	{
		private readonly ISicsClient _sicsClient;

		public ExternalServiceSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
			: base(balance, balanceModeManager)
		{
			if (sicsClient == null) throw new ArgumentNullException("sicsClient");

			_sicsClient = sicsClient;
		}

		protected override void OnNewResponse(IReadOnlyList<string> data)
		{
			// A single field is accepted and ignored, leaving State unchanged. Any count other
			// than one or three is a parse error.
			if (data.Count == 1)
				return;

			if (data.Count != 3)
				throw new ResponseParsingException();
			
			// The third field is read as a weight using invariant culture. Exactly zero grams
			// gives WaitingForConfirmation; any other value, such as 200 g, gives ContinueTest.
			var weight = Weight.FromString(data[2], CultureInfo.InvariantCulture);
			State = weight.Gram == decimal.Zero ? SensitivityAdjustmentState.WaitingForConfirmation : SensitivityAdjustmentState.ContinueTest;
		}

		public async override Task Execute(CancellationToken cancellationToken)
		{
			// Only the command is sent here and the returned bool is discarded. State changes in
			// this class happen only in OnNewResponse.
			await _sicsClient.ExecuteSingleReadCommand<bool>("M12", true, cancellationToken);
		}
	}
}
