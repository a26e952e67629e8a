/*
 * Steps of the min-weigh loading workflow, grouped into initialization, mode switching, data entry
 * and loading, failure, deletion and finish.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.AxMxUmx.LoadMinWeigh
{
	public enum LoadMinWeighState
	{
		Initializing,
		InitializingAfterSwitchMode,
		InInitState,

		SwitchingMode,
		AwaitingApprovedModeSwitch,

		CreateMinWeighSelected,
		ExistingMinWeighSelected,
		EnterWeighingSettings,
		LoadingWeighingSettings,
		EnterMinWeighValues,
		LoadingMinWeighValues,

		LoadingDataFailed,

		DeletingMethod,

		ReadyToFinish,
		Finished
	}
}
