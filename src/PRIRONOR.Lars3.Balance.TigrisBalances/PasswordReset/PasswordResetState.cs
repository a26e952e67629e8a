/*
 * Steps of the password-reset activity, from Initial through Finished.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.PasswordReset
{
	public enum PasswordResetState
	{
		Initial,
		Ready,
		SwitchingMode,
		AwaitingApprovedModeSwitch,
		Resetting,
		Error,
		ReadyToFinish,
		Finished
	}
}
