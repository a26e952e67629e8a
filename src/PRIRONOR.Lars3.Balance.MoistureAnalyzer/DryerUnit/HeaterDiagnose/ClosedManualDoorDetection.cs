namespace PRIRONOR.Lars3.Balance.MoistureAnalyzer.DryerUnit.HeaterDiagnose
{
    /// <summary>
    /// Watching for the manual door to be closed while the heater diagnose runs.
    /// </summary>
    public enum ClosedManualDoorDetection
    {
        Deactivated,
        Started,
        Awaiting,
        Stopped
    }
}
