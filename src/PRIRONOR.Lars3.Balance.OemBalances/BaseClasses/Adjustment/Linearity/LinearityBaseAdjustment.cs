using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment;
using PRIRONOR.Lars3.Balance.Weighing;
using PRIRONOR.Lars3.Connector;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.OemBalances.BaseClasses.Adjustment.Linearity
{
	/// <summary>
	/// Represents the base adjustment routine for a Linearity adjustment
	/// </summary>
	/// <seealso cref="LinearityBaseAdjustment" />
	public abstract class LinearityBaseAdjustment : global::PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LinearityBaseAdjustment, ILinearityBaseAdjustment
	{
		/// <summary>
		/// Gets or sets the reference weight.
		/// </summary>
		/// <value>The reference weight.</value>
		public Weight ReferenceWeight { get; set; }

		/// <summary>
		/// Gets or sets the definition unit.
		/// </summary>
		/// <value>The definition unit.</value>
		public Unit DefinitionUnit { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="LinearityBaseAdjustment"/> class.
		/// </summary>
		/// <param name="sicsClient">The SICS client.</param>
		/// <param name="balance">The balance.</param>
		/// <inheritdoc />
		public LinearityBaseAdjustment(ISicsClient sicsClient, IBalance balance) : base(sicsClient, balance)
		{
		}

		protected abstract int GetLinearityMethodNumber(LinearityMethod linearityMethod);

		protected abstract SicsCommand GetSicsCommand(int methodNumber, decimal weight);

		/// <summary>
		/// Performs the additional tasks before starting adjustment.
		/// </summary>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <remarks>This entails setting the internal reference weight etc.</remarks>
		protected virtual Task PerformAdditionalTasksBeforeStartingAdjustment(CancellationToken cancellationToken)
		{
			return Task.FromResult(0);
		}

		/// <summary>
		/// Performs the main execution of the routine.
		/// </summary>
		/// <param name="linearityMethod">The point of linearity to adjust.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <inheritdoc />
		public override async Task Execute(LinearityMethod linearityMethod, CancellationToken cancellationToken)
		{
			// Results are reset first, so a run that throws early reports Failed and a zero test
			// weight.
			TestWeight = Weight.Zero;
			ExecutorResult = ExecutorResult.Failed;

			int method = GetLinearityMethodNumber(linearityMethod);

			// Change mode (if needed) and go to zero
			try
			{
				// First ensure that balance is in correct mode
				if (await Balance.GetBalanceModeAsync(cancellationToken) != BalanceMode.Service)
				{
					// Balance is in wrong mode. Must change it
					State = LinearityState.ChangingMode;
					// Only a balance that is not already in service mode is switched, with its
					// backlight on.
					await Balance.SetBalanceModeAsync(BalanceMode.Service, cancellationToken);
				}
				State = LinearityState.SetToZero;
				await Balance.SetBalanceToZeroAsync(cancellationToken);
			}
			catch (ConnectorException)
			{
				// Connector errors pass through with ExecutorResult left at Failed; timeouts and
				// all other errors are marked before they are rethrown.
				throw;
			}
			catch (TimeoutException)
			{
				ExecutorResult = ExecutorResult.Timeout;
				throw;
			}
			catch (Exception)
			{
				ExecutorResult = ExecutorResult.Failed;
				throw;
			}

			// Start the calibration from the service menu
			try
			{
				State = LinearityState.WaitingForStart;
				await PerformAdditionalTasksBeforeStartingAdjustment(cancellationToken);

				// Convert to some sensible unit when reference weight is given in gram
				var unit = (ReferenceWeight.ToString(DefinitionUnit, true) ?? string.Empty);

				// When the weight text in the definition unit does not parse as a decimal, the
				// value in grams is sent instead.
				bool decimalParseable = decimal.TryParse(unit, out decimal refWeight);

				await GetSicsCommand(method, decimalParseable ? refWeight : ReferenceWeight.Gram).ExecuteAsync(cancellationToken, true, false);

				ExecutorResult = ExecutorResult.Passed;
			}
			catch (CommandFailedException exception)
			{
				// A reply of "E","0" counts as a timeout and "E","1" as a rejection. Both end the
				// run without an exception; any other failure is rethrown as Error.
				if (exception.Response.Data.Count == 2 && exception.Response.Data[0] == "E" && exception.Response.Data[1] == "0")
				{
					ExecutorResult = ExecutorResult.Timeout;
					return;
				}

				if (exception.Response.Data.Count == 2 && exception.Response.Data[0] == "E" && exception.Response.Data[1] == "1")
				{
					ExecutorResult = ExecutorResult.Failed;
					return;
				}
				ExecutorResult = ExecutorResult.Failed;
				throw;
			}
		}

		/// <summary>
		/// Handle a new response from the balance
		/// </summary>
		/// <param name="data">The response</param>
		/// <inheritdoc />
		protected override void OnNewResponse(IReadOnlyList<string> data)
		{
			// Special case where the balance reports a new line
			if (data.Count == 1)
				return;

			// ES LOW
			if(data.Count != 6)
				throw new ResponseParsingException();

			// Conventional unit. Don't care about this one.
			if (data[2] == "C")
				return;

			// Is it response or indication. Indications don't have action code at index 3
			bool isResponse = data[2] == "R";

			// Replies for test weight "1+0" are handled here. Only a response, not an indication,
			// carries the measured test weight.
			if (data[4] == "1+0")
			{
				if (isResponse)
					TestWeight = Weight.FromString(data[5], CultureInfo.InvariantCulture);

				State = isResponse
				            ? LinearityState.ReadCurrentValue
				            : LinearityState.ReadReferenceWeight;
				return; // Test weight 1 response and indications
			}
			// ES LOW end
			// Pass it to the base class to handle
			base.OnNewResponse(data);
		}
	}
}
