/*
 * States of the system-number activity, covering initialization, editing, mode and service-mode
 * switching, errors and finishing.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Data.SystemNumber
{
	public enum SystemNumberActivityState
	{
		IdleState,
		ReadyState,
		ErrorState,
		FinishedState,
		ReadyToFinishState,
		InitializeState,
		EditState,
		SwitchingMode,
		AwaitingApprovedModeSwitch,
		StartServiceModeState,
		WaitForServiceModeState,
		NotPossibleToContinue
	}
}
