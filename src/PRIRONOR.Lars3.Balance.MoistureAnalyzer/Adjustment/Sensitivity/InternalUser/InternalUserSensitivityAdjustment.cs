/*
 * Runs the user-started internal sensitivity adjustment as a single C3 status command and reports
 * the outcome through Result, State and TypeOfError.
 */
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3.Balance.Adjustment.Sensitivity.InternalUserSensitivity;
using PRIRONOR.Lars3.Balance.BaseClasses.Sensitivity.Adjustment;
using PRIRONOR.Lars3.Sics;

namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.Adjustment.Sensitivity.InternalUser
{
	public class InternalUserSensitivityAdjustment
		: UserSensitivityAdjustmentBase
		, IIntUserSensitivityAdjustment
		, ISharedExtension
	{
		private readonly ISicsClient _sicsClient;

		public InternalUserSensitivityAdjustment(ISicsClient sicsClient, IBalance balance, IBalanceModeManager balanceModeManager)
			: base(balance, balanceModeManager)
		{
			_sicsClient = sicsClient;
		}

		public override async Task Execute(CancellationToken cancellationToken)
		{
			try
			{
				// These are reset before sending, so a rerun does not show the previous outcome
				// while the command runs.
				Result = ExecutorResult.NoInfo;
				State = SensitivityAdjustmentState.FindSensitivity;

				// 100000 ms allows 100 seconds for the adjustment.
				await new StatusCommand(_sicsClient, "C3")
				{
					TimeoutMs = 100000
				}
					.ExecuteAsync(cancellationToken); 

				Result = ExecutorResult.Passed;
			}
			catch (CommandFailedException e)
			{
				// An "I" reply marks the balance as uncalibratable and ends with a normal Failed
				// result. Any other failure code is thrown as ArgumentOutOfRangeException, without
				// the original exception attached.
				if (e.Response.Data[0] == "I")
				{
					TypeOfError = EErrorType.Uncalibratable;
					Result = ExecutorResult.Failed;
					return;
				}
				throw new System.ArgumentOutOfRangeException();
			}
		}

		public override bool HasResult
		{
			get { return false; }
		}

		public override bool ShowMeasurements
		{
			get { return false; }
		}
	}
}
