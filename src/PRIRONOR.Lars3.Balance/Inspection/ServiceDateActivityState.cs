namespace PRIRONOR.Lars3.Balance.Inspection
{
    /// <summary>
    /// The step the service date activity is at.
    /// </summary>
    public enum ServiceDateActivityState
    {
        ErrorState,
        IdleState,
        LoadDateState,
        ReadyState
    }
}
