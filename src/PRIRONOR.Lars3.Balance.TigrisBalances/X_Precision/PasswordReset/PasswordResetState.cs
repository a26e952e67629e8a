/*
 * Password-reset activity steps under X_Precision, including mode switching, resetting and errors.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.PasswordReset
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
