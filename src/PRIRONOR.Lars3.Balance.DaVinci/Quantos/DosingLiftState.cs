namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos
{
    /// <summary>
    /// Steps of the transport preparation of the dosing lift.
    /// </summary>
    public enum DosingLiftState
    {
        ReadyState,
        RunningState,
        ReadyToFinishState,
        FinishedState,
        ErrorState
    }
}
