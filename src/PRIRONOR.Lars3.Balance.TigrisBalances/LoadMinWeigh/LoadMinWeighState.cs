/*
 * Steps of the min-weigh loading workflow; Unknown is the first member, so it is the enum's
 * default value.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.LoadMinWeigh
{
	public enum LoadMinWeighState
	{
		Unknown,
		Initializing,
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
