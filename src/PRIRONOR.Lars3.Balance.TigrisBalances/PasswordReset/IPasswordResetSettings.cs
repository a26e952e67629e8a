/*
 * Password-reset choices: for each of admin, terminal and bridge, one flag marks it as selected
 * and another holds its reset status.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.PasswordReset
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
