namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    /// <summary>
    /// The step the least-square linearity adjustment is at.
    /// </summary>
    public enum LeastSquareLinState
    {
        AwaitingApprovedModeSwitch,
        Error,
        LsLinError,
        LsLinFinished,
        LsLinRunning,
        LsLinStarted,
        Ready,
        ReadyToFinish,
        ReadyToWriteLsLinToDevice,
        SwitchingMode,
        WriteLsLinToDevice,
        WrongUnitState,
        /// <summary>The balance is in service mode and the run can start: the activity's Ready.</summary>
        BalanceModeState = Ready
    }
}
