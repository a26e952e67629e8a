namespace PRIRONOR.Lars3.Ana.Test
{
    /// <summary>
    /// Steps of a <see cref="ServiceActivity"/>: the instrument is put into service mode, serviced
    /// on its terminal, its reports are copied and sent to DSM, and it leaves service mode.
    /// </summary>
    public enum ServiceState
    {
        Inactive,
        Ready,
        AwaitingService,
        ReadyForService,
        ServiceInProgress,
        AwaitingReports,
        ReportsReceived,
        SendServiceEvents,
        LeaveService,
        ReadyToFinish,
        NotConnected,
        Disconnected,
        Finished
    }
}
