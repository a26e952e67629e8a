namespace PRIRONOR.Lars3.AnaNewDevices.InMotion.Data.ResetPxStatistics
{
    /// <summary>
    /// Steps of resetting the PX statistics.
    /// </summary>
    public enum ResetPxStatisticsState
    {
        ResetDoneState,
        ResetErrorState,
        ResetState,
        WaitStatisticSelectionState
    }
}
