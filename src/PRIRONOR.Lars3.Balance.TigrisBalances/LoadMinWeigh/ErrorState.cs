/*
 * Error outcomes of min-weigh loading, including CommandFailed_L for a failed command.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
	public enum ErrorState
	{
		NoError,
		CommandFailed_L,
		LoadMinWeighFailed,
		InstrumentBusy
	}
}
