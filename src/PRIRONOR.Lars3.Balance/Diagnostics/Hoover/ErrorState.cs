namespace PRIRONOR.Lars3.Balance.Diagnostics.Hoover
{
    /// <summary>
    /// Why a Hoover activity stopped with an error.
    /// </summary>
    public enum ErrorState
    {
        NoError,
        ChangeToStepModeError,
        GotoPhysicalCalibrationModeError,
        HooverActivityError,
        BalanceError
    }
}
