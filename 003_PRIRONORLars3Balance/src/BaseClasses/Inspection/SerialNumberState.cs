namespace PRIRONOR.Lars3.Balance.BaseClasses.Inspection
{
    /// <summary>
    /// The step the serial number activity is at.
    /// </summary>
    public enum SerialNumberState
    {
        Initial,
        AwaitingApprovedModeSwitch,
        AwaitingModeSwitch,
        Completed,
        Downloading,
        Editing,
        Error,
        Finished,
        Initliaize,
        Loading,
        SetSerialValue,
        SwitchingMode,
        Changed,
        ChangingSerialNumber,
        SerialNumberChanged
    }
}
