namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Adjustment.LeastSquare
{
    /// <summary>
    /// The step the least-square linearity adjustment is at.
    /// </summary>
    public enum LeastSquareLinState
    {
        AwaitingApprovedModeSwitch,
        BalanceModeState,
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
        WrongUnitState
    }
}
