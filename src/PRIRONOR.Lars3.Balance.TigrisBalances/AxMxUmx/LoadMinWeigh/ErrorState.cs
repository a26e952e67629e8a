/*
 * Error outcomes of loading a min-weigh method onto the instrument.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
	public enum ErrorState
	{
		NoError,
		LoadMinWeighFailed,
		InstrumentBusy
	}
}
