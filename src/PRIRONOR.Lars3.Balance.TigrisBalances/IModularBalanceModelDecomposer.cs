/*
 * A model decomposer that adds a bridge-model lookup from a wildcard system model and a check that
 * a terminal model fits a device model.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances
{
	public interface IModularBalanceModelDecomposer : PRIRONOR.Lars3.Balance.IModularBalanceModelDecomposer, IBalanceModelDecomposer
	{
		string GetBridgeModelByBalanceModelWildCard(string systemModel, int wildType = 0);
		bool IsTerminalModelOk(string terminalModel, string deviceModelName);
	}
}
