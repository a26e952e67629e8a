namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// The step the service menu lock activity is at.
    /// </summary>
    public enum ServiceMenuLockState
    {
        AwaitingApprovedModeSwitch,
        Downloading,
        Error,
        Initialized,
        Ready,
        SwitchingMode
    }
}
