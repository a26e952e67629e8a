namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.DirectConnect
{
    /// <summary>
    /// The states of a direct connect calibration.
    /// </summary>
    public enum DirectConnectState
    {
        /// <summary>The service for the calibration program is being started.</summary>
        StartingService,

        /// <summary>The service waits for the calibration program to order a test.</summary>
        WaitingForTestOrder,

        /// <summary>The titrator runs the ordered test.</summary>
        RunningTest,

        /// <summary>The calibration is finished; the service is stopped.</summary>
        Finished
    }
}
