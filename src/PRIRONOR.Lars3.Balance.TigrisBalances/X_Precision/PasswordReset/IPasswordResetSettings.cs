/*
 * Password-reset choices under X_Precision, with a selected flag and a reset-status flag for each
 * of admin, terminal and bridge.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.X_Precision.PasswordReset
{
	public interface IPasswordResetSettings
	{
		bool IsAdminSelected { get; set; }
		bool IsTerminalSelected { get; set; }
		bool IsBridgeSelected { get; set; }
		bool ResetAdminStatus { get; set; }
		bool ResetTerminalStatus { get; set; }
		bool ResetBridgeStatus { get; set; }
	}
}
