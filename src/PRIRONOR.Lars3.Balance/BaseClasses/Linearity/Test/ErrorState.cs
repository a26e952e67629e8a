namespace PRIRONOR.Lars3.Balance.BaseClasses.Linearity.Test
{
    /// <summary>
    /// The error a linearity test shows to the user; NoError when there is none.
    /// </summary>
    public enum ErrorState
    {
        NoError,
        NoValidWeight,
        WrongBalanceUnit,
        InstrumentBusy,
        TareFailed
    }
}
