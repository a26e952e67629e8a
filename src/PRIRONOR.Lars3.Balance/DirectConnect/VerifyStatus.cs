namespace PRIRONOR.Lars3.Balance.DirectConnect
{
    /// <summary>
    /// The result of verifying a calibration with the calibration server.
    /// </summary>
    public enum VerifyStatus
    {
        Fail,
        Failed,
        None,
        NotAvailable,
        NotDone,
        NotTested,
        Pass,
        Passed
    }
}
