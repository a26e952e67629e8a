namespace PRIRONOR.Lars3.Balance.MarcoPolo.LoadMinWeigh
{
    /// <summary>
    /// Steps of loading the minimum weigh values into the balance.
    /// </summary>
    public enum LoadMinWeighState
    {
        InInitState,
        InTryToConnectState,
        HandleNoConnection,
        ConnectionDialogCanceledState,
        HandleWrongSoftwareVersion,
        EnterMinWeighValues,
        LoadingData,
        ReadyToFinish,
        Finished
    }
}
