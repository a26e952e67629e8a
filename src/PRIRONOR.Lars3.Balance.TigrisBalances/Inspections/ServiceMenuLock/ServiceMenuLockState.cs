/*
 * States of the service-menu lock activity, from initialization through mode switching,
 * downloading and error.
 */
namespace PRIRONOR.Lars3.Balance.TigrisBalances.Inspections.ServiceMenuLock
{
	public enum ServiceMenuLockState
	{
		Initialized,
		Ready,
		SwitchingMode,
		AwaitingApprovedModeSwitch,
		AwaitingWeighModeSwitch,
		Downloading,
		Error
	}
}
